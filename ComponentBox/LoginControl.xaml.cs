using System;
using System.Windows;
using System.Windows.Interop;
using GatewayProxy;

namespace ComponentBox
{
    /// <summary>
    /// Signs in to the cloud resource service (the gateway of the app setting
    /// ClientSettingsProvider.ServiceUri). ShowDialog gives true once the service has accepted the
    /// name and password; a refusal stays in the dialog with a message, cancel gives false.
    /// </summary>
    public partial class LoginControl : Window
    {
        private volatile IntPtr handle;

        public LoginControl()
        {
            InitializeComponent();
            Title = Texts.Get("CloudLogin");
            txtUserName.Text = Texts.Get("UserName");
            txtPassword.Text = Texts.Get("Password");
            btnLogin.Content = Texts.Get("Login");
            btnCancel.Content = Texts.Get("Cancel");
        }

        /// <summary>
        /// The window's handle, readable from any thread; zero until the window is shown.
        /// </summary>
        public IntPtr Handle
        {
            get { return handle; }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            handle = new WindowInteropHelper(this).Handle;
        }

        /// <summary>
        /// The service the name and password go to.
        /// </summary>
        protected virtual UADControl CreateControl()
        {
            return new UADControl();
        }

        private void LoginClick(object sender, RoutedEventArgs e)
        {
            bool success = false;
            try
            {
                success = CreateControl().Login(userName.Text.Trim(), password.Password).Item1;
            }
            catch (Exception ex)
            {
                Logger.Log.Error("LoginControl.Login Error[{0}]", ex.Message);
            }
            if (success)
            {
                DialogResult = true;
            }
            else
            {
                errorText.Text = Texts.Get("LoginFailed");
                password.Clear();
            }
        }
    }
}
