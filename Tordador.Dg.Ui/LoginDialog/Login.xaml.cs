/*
 * Builds a connect dialog: it fills its fields from the stored connection string and the saved
 * last login. On login, if ConnectionData is not already loaded, it stores the field values there.
 * It then tests the connection, saving the login and closing with DialogResult true on success, or
 * showing an error and staying open on failure. Cancel closes with false. Authentication index 0
 * means Windows authentication, which disables the user, password and remember-password fields.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Tordador.Dg.Bo2;
using Tordador.Dg.Bo2.Enum;

using Tordador.Dg.Bll;
using Tordador.Dg.Cfg.Bo;
using Tordador.Dg.Cfg;
using Tordador.Dg.Dal;

namespace Tordador.Dg.Ui.LoginDialog
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : Window
    {

        #region Constructor
        //*******************************************************************************************************************************
        // Constructor


        public Login()
        {
            this.Title = "Connect to Sever";

            InitializeComponent();


            // Starts in the Windows-authentication layout; the selection restored below may
            // re-enable the credential fields through the SelectionChanged handler.
            ControlEnable(true);

            txtServername.Focus();


			ConnectionManager connMgr = new ConnectionManager();
            // Parses the stored connection string; SetControlFromDataStruct then overlays the
            // saved last login before filling the controls.
            IConnDataStruct connDataStruct = connMgr.StringToConnDataStruct(Cfg.Properties.Settings.Default.ConnString);

            SetControlFromDataStruct(connDataStruct);
        }
        #endregion



        #region Control Changed Event Handling
        //*******************************************************************************************************************************
        // control changed event handling



        private void cbxAuthentication_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips selection changes raised while the window is still being built, when the other
            // controls may not exist yet.
            if (this.IsInitialized)
            {
                ControlEnable(IsWindowsAuthentication());
            }
        }
        #endregion



        #region Button Events
        //*******************************************************************************************************************************
        // Button events

        private void cbnLogin_Click(object sender, RoutedEventArgs e)
        {
            ConnectionData connData = ConnectionData.Instance;

            // If ConnectionData is already loaded, the values typed into the dialog are ignored
            // and the existing data is tested and saved.
            if (!connData.IsLoaded)
            {
                connData.Data = GetDataStructFromControl();
            }

            ConnectionManager connMgr = new ConnectionManager();

            // TryConnection takes no arguments, so ConnectionData must be filled before this call.
            if (connMgr.TryConnection())
            {
                // Saves only after a successful test, so a failed attempt never replaces the
                // stored last login.
                SettingsManager.SaveLastLogin(connData.Data);

                DialogResult = true;
                CloseDialog();
            }
            else
            {
                // The dialog stays open so the user can correct the values and retry.
                MessageBox.Show(string.Format("Cannot connect to {0}.", txtServername.Text), "Connect to Server", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }



        private void cbnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            CloseDialog();
        }

        #endregion



        #region Enable/Disable Control
        //*******************************************************************************************************************************
        // helper functions to handle control disable


        private void ControlEnable(Boolean isWindowsAuthentication)
        {
            txtServername.IsEnabled = true;
            cbxAuthentication.IsEnabled = true;
            lblUsername.IsEnabled = !isWindowsAuthentication;
            txtUsername.IsEnabled = !isWindowsAuthentication;
            lblPassword.IsEnabled = !isWindowsAuthentication;
            txtPassword.IsEnabled = !isWindowsAuthentication;
            cbxRememberPassword.IsEnabled = !isWindowsAuthentication;
            // Login stays disabled while the server name is empty; txtServername_TextChanged keeps
            // this in sync as the user types.
            cbnLogin.IsEnabled = !string.IsNullOrEmpty(txtServername.Text);
        }


        private void txtServername_TextChanged(object sender, TextChangedEventArgs e)
        {
            cbnLogin.IsEnabled = !string.IsNullOrEmpty(txtServername.Text);
        }
        #endregion



        #region Get and Set control values
        //*******************************************************************************************************************************
        // helper functions to handle control values


        private void SetControlFromDataStruct(IConnDataStruct connData)
        {
            // The returned struct is used, so values from the saved last login take the place of
            // those parsed from the connection string.
            connData = SettingsManager.LoadLastLogin(ref connData);
            txtServername.Text = connData.Server;
            SetCbxAuthentication(connData.TrustedConnection);
            txtUsername.Text = connData.Login;
            txtPassword.Password = connData.Password;
            cbxRememberPassword.IsChecked = connData.RememberPassword;
        }


        private IConnDataStruct GetDataStructFromControl()
        {
            IConnDataStruct connData = new ConnDataStruct();

            connData.Server = txtServername.Text;
            connData.TrustedConnection = IsWindowsAuthentication();
            connData.Login = txtUsername.Text;
            connData.Password = txtPassword.Password;
            // IsChecked is a nullable bool; both unchecked and indeterminate (null) become false.
            connData.RememberPassword = cbxRememberPassword.IsChecked == true;

            return connData;
        }


        private Boolean IsWindowsAuthentication()
        {
            // Any index other than 0, including -1 when nothing is selected, counts as
            // username/password authentication.
            if (cbxAuthentication.SelectedIndex == 0)
            {
                return true;
            }
            return false;
        }


        private void SetCbxAuthentication(Boolean isWindowsAuthentication)
        {
            if (isWindowsAuthentication)
            {
                // Setting SelectedIndex raises SelectionChanged, which updates which credential
                // fields are enabled.
                cbxAuthentication.SelectedIndex = 0;
            }
            else
            {
                cbxAuthentication.SelectedIndex = 1;
            }
        }
        #endregion



        private void CloseDialog()
        {
            this.Close();
        }
    }
}
