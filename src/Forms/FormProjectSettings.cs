/*
 * Edits a Project's settings in place, with no cancel step. The constructor copies the project's
 * values into the controls. Each checkbox handler writes its flag back to the project as soon as
 * it changes, but the variable display number is written back only when the form closes. The font
 * button lets the user pick a .bin file and stores its path relative to the main form's project
 * path when it can. It then reloads the fonts from that path.
 */
using ObleDex.Classes;
using System;
using System.Windows.Forms;
using ObleDex.Controls;
using System.Windows.Forms.VisualStyles;
using ObleDex.Properties;

namespace ObleDex.Forms
{
    public partial class FormProjectSettings : Form
    {
        Project _project;

        public FormProjectSettings(Project project)
        {
            InitializeComponent();

            _project = project;

            txtVariableDisplayNo.Text = _project.VariableDisplayNumber;

            tbFontFile.Text = _project.FontFile;

		    cbEnableRangeClamping.Checked = _project.EnableLimitProcessing;
		    cbEnableBoolMultipleState.Checked = _project.EnableBoolMultipleState;
            cbEnableIntProcessValue.Checked = _project.EnableIntProcessValue;
        }

		/// <summary>
		/// Because the value is committed on close, any way of closing the form saves the typed
		/// display number.
		/// </summary>
		private void FormProjectSettings_FormClosing(object sender, FormClosingEventArgs e)
		{
			_project.VariableDisplayNumber = txtVariableDisplayNo.Text;
		}

		private void FormProjectSettings_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Return)
			{
				Close();
			}
		}

        private void bFontFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            // try open directory of font file
            Uri projectPath = new Uri(FormMain.Instance.Project.Path);
            // The Firmware folder three levels above the project file is used as the dialog's
            // starting folder only when no font file is set yet.
            Uri resourceDirectory = new Uri(projectPath, @"..\..\..\Firmware\");
            if(!String.IsNullOrEmpty(_project.FontFile))
            {
                Uri fontPath = new Uri(projectPath, _project.FontFile);

                openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(fontPath.LocalPath);
                openFileDialog.FileName = System.IO.Path.GetFileName(fontPath.LocalPath);
            }
            else
            {
                openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(resourceDirectory.LocalPath);
            }
            openFileDialog.Filter = "BIN files|*.bin";

            if(openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                Uri projectUri = new Uri(FormMain.Instance.Project.Path);
                Uri fileUri = new Uri(openFileDialog.FileName);
                // A relative path is built only when both paths are UNC or both are local. For
                // example, project C:\a\b\p.xml with file C:\a\fonts\f.bin gives "../fonts/f.bin".
                // A UNC file with a local project, or the other way round, stores the absolute
                // local path instead.
                if(projectUri.IsUnc == fileUri.IsUnc)
                {
                    string path = projectUri.MakeRelativeUri(fileUri).ToString();
                    // MakeRelativeUri escapes characters such as spaces as "%20", so unescaping
                    // stores the readable path.
                    path = Uri.UnescapeDataString(path);

                    tbFontFile.Text = path;
                    _project.FontFile = path;
                }
                else
                {
                    tbFontFile.Text = fileUri.LocalPath;
                    _project.FontFile = fileUri.LocalPath;
                }
            }
            openFileDialog.Dispose();

            // This also runs when the dialog is cancelled, reloading fonts from the current stored
            // path. Resolving against the project path handles both stored forms, because an
            // absolute path ignores the base.
            Uri fontFullPath = new Uri(projectPath, _project.FontFile);

            if(!fontFullPath.IsUnc)
            {
                FontsWrapper.LoadFonts(fontFullPath.LocalPath);
            }
            else
            {
                FontsWrapper.LoadFonts(System.IO.Path.GetFullPath(fontFullPath.LocalPath));
            }
        }

        private void cbEnableBoolMultipleState_CheckedChanged(object sender, EventArgs e)
        {
            _project.EnableBoolMultipleState = cbEnableBoolMultipleState.Checked;
        }

		private void CbEnableRangeClamping_CheckedChanged(object sender, EventArgs e)
		{
			_project.EnableLimitProcessing = cbEnableRangeClamping.Checked;
		}

        private void CbEnableIntProcessValue_CheckedChanged(object sender, EventArgs e)
        {
            _project.EnableIntProcessValue = cbEnableIntProcessValue.Checked;
        }
    }
}
