using Microsoft.Win32;

namespace Utils
{
    public static class Register
    {
        /// <summary>
        /// The value name under the full key path (e.g. HKEY_CURRENT_USER\Software\...), or null.
        /// </summary>
        public static object GetRegValue(string keyPath, string valueName)
        {
            return Registry.GetValue(keyPath, valueName, null);
        }
    }
}
