// Stand-in for the client of the platform shell, the outside host program that signs users in
// and watches the USB dongle. This is a stand-in: no user is signed in unless the app setting
// "ShellUserName" names one, and the dongle state comes from the dongle stand-in (never present).
using System.Configuration;
using MelroFen.Common;
using UserCenterService.Model;

namespace ShellService
{
    public class ShellClient
    {
        private static readonly ShellClient current = new ShellClient();

        public static ShellClient Current
        {
            get { return current; }
        }

        /// <summary>
        /// The signed-in user, or null when none is.
        /// </summary>
        public Users GeteCurrentUser()
        {
            string name = ConfigurationManager.AppSettings["ShellUserName"];
            return string.IsNullOrEmpty(name) ? null : new Users { UserName = name };
        }

        public DongleState GetDongleState()
        {
            return new DongleState { IsExist = DongleUtil.CheckDongle() };
        }
    }
}
