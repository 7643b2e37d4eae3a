/*
 * Edits a caller-supplied IDocSettings in a modal window. The caller must set DocSettings,
 * DatabaseName, TwoPartOfFileName, FileDefaultExt, FileFilter and Schemas before showing it,
 * because Loaded copies them into the controls. On OK the controls are written back into that same
 * DocSettings object and the target file is checked. The dialog closes with true only if the file
 * is missing or can be opened exclusively; Cancel closes with false without writing anything back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Microsoft.Win32;

namespace Tordador.Dg.Cfg
{
    public partial class SettingsForGeneratorDialog
    {

        public string ProductName { get; set; }

        public string FileFilter { get; set; }

        public string TwoPartOfFileName { get; set; }

        public string FileDefaultExt { get; set; }


        public IDocSettings DocSettings { get; set; }

        public IList<string> Schemas { get; set; }

        public string DatabaseName { get; set; }

        public SettingsForGeneratorDialog()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SetUiSettings();

        }

        /// <summary>
        /// The path box shows the stored folder joined with the default file name, not a previously
        /// stored FileName. A null Schemas list leaves the combo box empty.
        /// </summary>
        private void SetUiSettings()
        {
            cbxFunctions.IsChecked = DocSettings.GenerateFunction;
            cbxRoles.IsChecked = DocSettings.GenerateRole;
            cbxSchemas.IsChecked = DocSettings.GenerateSchema;
            cbxStoredProcedures.IsChecked = DocSettings.GenerateStoredProcedure;
            cbxTables.IsChecked = DocSettings.GenerateTable;
            cbxViews.IsChecked = DocSettings.GenerateView;
            cbxOpenFile.IsChecked = DocSettings.OpenFile;
            txtPath.Text = GetDefaultFullPath(DocSettings.Path);

            if (Schemas != null)
            {
                foreach (var schema in Schemas)
                {
                    cbxSchemaForGenerate.Items.Add(schema);
                }
            }
        }

        private void GetUiSettings()
        {
            // Throws for an empty or malformed path before anything is assigned, so such input
            // leaves DocSettings unchanged and btnOk_Click shows the message.
            FileInfo file = new FileInfo(txtPath.Text);

            DocSettings.Path = Path.GetDirectoryName(txtPath.Text);
            DocSettings.FileName = Path.GetFileName(txtPath.Text);
            DocSettings.GenerateFunction = cbxFunctions.IsChecked == true;
            DocSettings.GenerateRole = cbxRoles.IsChecked == true;
            DocSettings.GenerateSchema = cbxSchemas.IsChecked == true;
            DocSettings.GenerateStoredProcedure = cbxStoredProcedures.IsChecked == true;
            DocSettings.GenerateTable = cbxTables.IsChecked == true;
            DocSettings.GenerateView = cbxViews.IsChecked == true;
            DocSettings.OpenFile = cbxOpenFile.IsChecked == true;

            // Index 0 counts as no filter: choosing the first entry, or choosing nothing, leaves
            // FilterSchemas as it was. Any other choice replaces it with a one-item list.
            if (cbxSchemaForGenerate.SelectedValue != null && cbxSchemaForGenerate.SelectedIndex != 0)
            {
                DocSettings.FilterSchemas = new List<string>();
                DocSettings.FilterSchemas.Add(cbxSchemaForGenerate.SelectedItem.ToString());
            }
        }

        /// <summary>
        /// With DatabaseName "Sales" and TwoPartOfFileName "_Doc" this gives "Sales_Doc". The next
        /// method appends FileDefaultExt verbatim, so ".html" gives "Sales_Doc.html".
        /// </summary>
        private string GetDefaultFileNameWithouExtension()
        {
            return string.Format("{0}{1}", DatabaseName, TwoPartOfFileName);
        }

        private string GetFileNameWithDefaultExtension()
        {
            return string.Format("{0}{1}", GetDefaultFileNameWithouExtension(), FileDefaultExt);
        }

        private string GetDefaultFullPath(string path)
        {
            return System.IO.Path.Combine(path, GetFileNameWithDefaultExtension());
        }

        private string GetFullPath(IDocSettings doc)
        {
            return System.IO.Path.Combine(doc.Path, doc.FileName);
        }

        /// <summary>
        /// The picker starts on the default name rather than the current text. The text changes
        /// only if the user confirms.
        /// </summary>
        private void btnPath_Click(object sender, RoutedEventArgs e)
        {
            var saveFile = new SaveFileDialog
            {
                Title = "Save File As",
                FileName = GetDefaultFileNameWithouExtension(),
                DefaultExt = FileDefaultExt,
                Filter = FileFilter,
                CheckFileExists = false
            };

            if (saveFile.ShowDialog() == true)
                txtPath.Text = saveFile.FileName;

            btnOk.Focus();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GetUiSettings();
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Rebuilt from the folder and name just stored, so it is the path the user entered.
            FileInfo file = new FileInfo(GetFullPath(DocSettings));

            // A missing file passes. An existing one passes only if it can be opened exclusively;
            // otherwise the dialog stays open, with the new values already written into
            // DocSettings.
            if (!file.Exists)
            {
                this.DialogResult = true;
            }
            else if (!IsFileLocked(file))
            {
                this.DialogResult = true;
            }
            else
            {
                return;
            }

            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Opens the file for ReadWrite with FileShare.None and closes it at once. Any IOException,
        /// such as another process holding the file, or a denied access, such as a read-only
        /// file, counts as locked and is shown to the user.
        /// </summary>
        protected virtual bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;


            try
            {
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (Exception err) when (err is IOException || err is UnauthorizedAccessException)
            {
                MessageBox.Show(err.Message, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }

        private void cbxSchemaForGenerate_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

        }

    }
}
