/*
 * Persists application state in Properties.Settings.Default: window placement, the last login, a
 * system-objects flag, and two independent sets of generation options under Doc and Ep keys. Each
 * Save method copies its fields and then calls Save, so values reach storage at once. The Load
 * methods read from the settings object. The password passes through DataProtection on save and on
 * load. Both option loads substitute the user's Documents folder when no path was stored.
 */
using System;
using System.Reflection;
using System.Windows;

namespace Tordador.Dg.Cfg
{
    /// <summary>
    /// Using settings.
    /// </summary>
    public static class SettingsManager
    {
        /// <summary>
        /// Product name.
        /// </summary>
        public static string AssemblyProduct
        {
            get
            {
                // Reads the attribute from the assembly that contains this class, not from the
                // calling program; without the attribute the result is an empty string.
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public static string AssemblyVersion
        {
            get
            {
               return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Saving settings.
        /// </summary>
        /// <param name="window">Window.</param>
        public static void SaveSettings(Window window)
        {
            
            Properties.Settings.Default.WindowLeft = window.Left;
            Properties.Settings.Default.WindowTop = window.Top;
            Properties.Settings.Default.WindowWidth = window.Width;
            Properties.Settings.Default.WindowHeight = window.Height;
            // The state is stored with the bounds so that LoadSettings can reapply a maximized
            // state after setting the normal size; a minimized window is stored as normal.
            Properties.Settings.Default.WindowState = window.WindowState == WindowState.Minimized ? WindowState.Normal : window.WindowState;

            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Loading settings.
        /// </summary>
        /// <param name="window">Window.</param>
        public static void LoadSettings(Window window)
        {
           
            // Reset to Normal first so that the bounds below apply to the restored rectangle
            // before the saved state is reapplied.
            window.WindowState = WindowState.Normal;
            // Zero means nothing was stored, so the window keeps its current value; a real
            // coordinate of 0 is therefore ignored as well.
            window.Left = Properties.Settings.Default.WindowLeft == 0 ? window.Left : Properties.Settings.Default.WindowLeft;
            window.Top = Properties.Settings.Default.WindowTop == 0 ? window.Top : Properties.Settings.Default.WindowTop;
            window.Width = Properties.Settings.Default.WindowWidth == 0 ? window.Width : Properties.Settings.Default.WindowWidth;
            window.Height = Properties.Settings.Default.WindowHeight == 0 ? window.Height : Properties.Settings.Default.WindowHeight;
            window.WindowState = Properties.Settings.Default.WindowState;
        }

        /// <summary>
        /// Saving last login.
        /// </summary>
        /// <param name="data">Connection data.</param>
        public static void SaveLastLogin(IConnDataStruct data)
        {
            Properties.Settings.Default.LastUserName = data.Login;
            Properties.Settings.Default.RememberPassword = data.RememberPassword;
            // The password is stored only in protected hex form and only when RememberPassword is
            // set; otherwise any earlier saved password is cleared. If Protect fails, an empty
            // string is stored.
            Properties.Settings.Default.Password = data.RememberPassword ? DataProtection.Protect(data.Password) : string.Empty;
            Properties.Settings.Default.Server = data.Server;
            Properties.Settings.Default.TrustedConnection = data.TrustedConnection;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Loading last login.
        /// </summary>
        /// <param name="data">Connection data.</param>
        public static IConnDataStruct LoadLastLogin(ref IConnDataStruct data)
        {
            // Fills the passed object in place and returns that same object, never a new one. A
            // null stored login or server keeps the caller's value, while the flags are always
            // overwritten.
            data.Login = Properties.Settings.Default.LastUserName ?? data.Login;
            data.RememberPassword = Properties.Settings.Default.RememberPassword;
            // Decrypts only when the password was remembered. A failed decryption, for example
            // settings from another Windows user, yields an empty password instead of an error.
            data.Password = data.RememberPassword ? DataProtection.Unprotect(Properties.Settings.Default.Password) : string.Empty;
            data.Server = Properties.Settings.Default.Server ?? data.Server;
            data.TrustedConnection = Properties.Settings.Default.TrustedConnection;
            return data;
        }

        /// <summary>
        /// Saving the view system objects setting.
        /// </summary>
        /// <param name="viewSysObjects">View system objects.</param>
        public static void SaveViewSysObjects(bool viewSysObjects)
        {
            Properties.Settings.Default.ViewSysObjects = viewSysObjects;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Loading the view system objects setting.
        /// </summary>
        public static bool LoadViewSysObjects()
        {
            return Properties.Settings.Default.ViewSysObjects;
        }

        /// <summary>
        /// Saving documentation settings.
        /// </summary>
        /// <param name="doc">Documentation settings.</param>
        public static void SaveDocSettings(IDocSettings doc)
        {
            // Only Path and the flags are persisted; FileName and FilterSchemas are not, so each
            // session starts with the default file name and no schema filter.
            Properties.Settings.Default.DocPath = doc.Path;
            Properties.Settings.Default.DocGenerateFunction = doc.GenerateFunction;
            Properties.Settings.Default.DocGenerateRole = doc.GenerateRole;
            Properties.Settings.Default.DocGenerateSchema = doc.GenerateSchema;
            Properties.Settings.Default.DocGenerateStoredProcedure = doc.GenerateStoredProcedure;
            Properties.Settings.Default.DocGenerateTable = doc.GenerateTable;
            Properties.Settings.Default.DocGenerateView = doc.GenerateView;
            Properties.Settings.Default.DocOpenFile = doc.OpenFile;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Loading documentation settings.
        /// </summary>
        public static IDocSettings LoadDocSettings()
        {
            // Builds a new object on every call, so callers that edit the result share no state
            // with one another.
            IDocSettings doc = new Bo.DocSettings();
            doc.Path = GetPath(Properties.Settings.Default.DocPath);
            doc.GenerateFunction = Properties.Settings.Default.DocGenerateFunction;
            doc.GenerateRole = Properties.Settings.Default.DocGenerateRole;
            doc.GenerateSchema = Properties.Settings.Default.DocGenerateSchema;
            doc.GenerateStoredProcedure = Properties.Settings.Default.DocGenerateStoredProcedure;
            doc.GenerateTable = Properties.Settings.Default.DocGenerateTable;
            doc.GenerateView = Properties.Settings.Default.DocGenerateView;
            doc.OpenFile = Properties.Settings.Default.DocOpenFile;
            return doc;
        }
        /// <summary>
        /// Saving EP DDL settings.
        /// </summary>
        /// <param name="epddl">EP DDL settings.</param>
        public static void SaveEpDdlSettings(IDocSettings epddl)
        {
            // Same shape as SaveDocSettings but written to the Ep keys, so the two option sets
            // never overwrite each other.
            Properties.Settings.Default.EpPath = epddl.Path;
            Properties.Settings.Default.EpGenerateFunction = epddl.GenerateFunction;
            Properties.Settings.Default.EpGenerateRole = epddl.GenerateRole;
            Properties.Settings.Default.EpGenerateSchema = epddl.GenerateSchema;
            Properties.Settings.Default.EpGenerateStoredProcedure = epddl.GenerateStoredProcedure;
            Properties.Settings.Default.EpGenerateTable = epddl.GenerateTable;
            Properties.Settings.Default.EpGenerateView = epddl.GenerateView;
            Properties.Settings.Default.EpOpenFile = epddl.OpenFile;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Loading EP DDL settings.
        /// </summary>
        public static IDocSettings LoadEpDdlSettings()
        {
            IDocSettings doc = new Bo.DocSettings();
            doc.Path = GetPath(Properties.Settings.Default.EpPath);
            doc.GenerateFunction = Properties.Settings.Default.EpGenerateFunction;
            doc.GenerateRole = Properties.Settings.Default.EpGenerateRole;
            doc.GenerateSchema = Properties.Settings.Default.EpGenerateSchema;
            doc.GenerateStoredProcedure = Properties.Settings.Default.EpGenerateStoredProcedure;
            doc.GenerateTable = Properties.Settings.Default.EpGenerateTable;
            doc.GenerateView = Properties.Settings.Default.EpGenerateView;
            doc.OpenFile = Properties.Settings.Default.EpOpenFile;
            return doc;
        }


        private static string GetPath(string path)
        {
            // Null and empty both fall back to Documents; any other string, even a folder that no
            // longer exists, is returned unchanged.
            if (string.IsNullOrEmpty(path))
            {
                return GetMyDocumentsPath();
            }
            return path;
        }
        private static string GetMyDocumentsPath()
        {
            // Personal resolves to the current user's Documents folder.
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }
    }
}
