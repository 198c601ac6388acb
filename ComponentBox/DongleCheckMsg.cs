using Model;

namespace ComponentBox
{
    /// <summary>
    /// Tells the user that the licence dongle is not plugged in.
    /// </summary>
    public static class DongleCheckMsg
    {
        public static void Show()
        {
            MessageBoxEx.Show(ErrorMessage.DONGLE_ERR);
        }
    }
}
