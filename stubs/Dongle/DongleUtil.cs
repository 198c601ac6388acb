// Stand-in for the USB licence dongle (DongleUtil). This is a stand-in: no dongle is ever
// present, so every check fails and the serial number is 0.

namespace MelroFen.Common
{
    public class DongleUtil
    {
        /// <summary>
        /// True when a dongle is plugged in: never here.
        /// </summary>
        public static bool CheckDongle()
        {
            return false;
        }

        /// <summary>
        /// Checks the dongle while holding the dongle lock for up to millisecondsTimeout: never
        /// found here.
        /// </summary>
        public static bool CheckDongleWithLock(int millisecondsTimeout)
        {
            return false;
        }

        /// <summary>
        /// The dongle's serial number, 0 when there is none.
        /// </summary>
        public static int GetSerialNum()
        {
            return 0;
        }
    }
}
