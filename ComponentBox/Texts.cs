using MelroFen.Localization;
using Model;

namespace ComponentBox
{
    /// <summary>
    /// The box's texts, from the theme's ComponentBox node; a key the theme lacks shows as itself.
    /// </summary>
    internal static class Texts
    {
        internal static string Get(string key)
        {
            return ResManager.Instance.GetResource(LocalizationNode.ComponentBox, key, string.Empty).ToString();
        }
    }
}
