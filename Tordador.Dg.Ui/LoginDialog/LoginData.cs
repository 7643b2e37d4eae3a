using System;

namespace Tordador.Dg.Ui.LoginDialog
{
    class LoginData
    {
        #region Variables
        //*******************************************************************************************************************************
        // Variables


        private String username = null;


        #endregion



        #region Public Properties
        //*******************************************************************************************************************************
        // Public Properties


        /// <summary>
        /// Gets or sets the window authentication.
        /// </summary>
        /// <value>The window authentication.</value>
        public Boolean WindowsAuthentication { get; set; }

        /// <summary>
        /// Gets or sets the servername.
        /// </summary>
        /// <value>The servername.</value>
        public String Servername { get; set; }


        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>The username.</value>
        public String Username
        {
            get
            {
                return this.GetUserName();
            }
            set
            {
                this.username = value;
            }
        }


        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public String Password { get; set; }
        #endregion



        #region Constructor
        //*******************************************************************************************************************************
        // Constructor


        public LoginData(Boolean windowsAuthentication, String servername, String username, String password)
        {
            this.WindowsAuthentication = windowsAuthentication;
            this.Servername = servername;
            this.Username = username;
            this.Password = password;
        }
        #endregion



        #region Private Functions
        //*******************************************************************************************************************************
        // Private Functions

        private String GetUserName()
        {
            if (this.WindowsAuthentication)
            {
                return String.Format("{0}\\{1}", System.Environment.UserDomainName, System.Environment.UserName);
            }
            else
            {
                return this.username;
            }
        }
        #endregion



        #region Public Functions
        //*******************************************************************************************************************************
        // Public Functions


        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        public Boolean IsValid
        {
            get
            {
                if (!string.IsNullOrEmpty(this.Servername) && ((!string.IsNullOrEmpty(this.Username) && !string.IsNullOrEmpty(this.Password)) || this.WindowsAuthentication))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            if (this.WindowsAuthentication)
            {
                return string.Format("Server: {0}; Login: {1}; Trusted: {2};", this.Servername, this.Username, this.WindowsAuthentication);
            }
            else
            {
                return string.Format("Server: {0}; Login: {1}; Password: ***; Trusted: {2};", this.Servername, this.Username, this.WindowsAuthentication);
            }
        }
        #endregion
    }
}
