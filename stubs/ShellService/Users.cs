// Stand-in for the shell's user-centre data classes (see ShellClient.cs): a stand-in.
namespace UserCenterService.Model
{
    public class Users
    {
        public string UserName { get; set; }

        /// <summary>
        /// The user's network-drive address type.
        /// </summary>
        public string Reserve2 { get; set; }
    }

    public class DongleState
    {
        public bool IsExist { get; set; }
    }
}
