/*
 * A settings page that mirrors Properties.Settings.Default into checkboxes, a map-kind combo, a
 * cache folder picker and a cache-size field, and writes each edit straight back with Save.
 * LoadSettings pushes stored values into the controls and subscribes to the settings'
 * PropertyChanged event, so changes made elsewhere reload the page, while the bImaSaving flag
 * suppresses that reload during this page's own saves. The license tab lists devices from
 * Program.ValidYuv, and btImportLic_Click decrypts a chosen .lic file with an embedded public key
 * and stores its text once the user confirms. OnLoad also fills the about tab from assembly
 * attributes.
 */
using DevExpress.XtraEditors;
using Ookii.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ZuneFramework.Forms;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace Vizier_XML
{
	/// <summary>
	/// This page is used for the settings of the application
	/// </summary>
	public partial class SettingsView : UserControl
	{
		/// <summary>
		/// Set to true by the change handlers around their own write and Save, and back to false
		/// afterwards, so that Default_PropertyChanged does not run LoadSettings in the middle of a
		/// save.
		/// </summary>
		private bool bImaSaving;
		public SettingsView ()
		{
			InitializeComponent ();
		}
		// Carica le impostazioni in tutti i campi
		public void LoadSettings ()
		{
			// Setting a control here raises its change handler when the value differs from what it
			// shows. That handler writes the same value back and saves with bImaSaving set, so the
			// nested PropertyChanged does not recurse into LoadSettings.
			chkExportGPS.Checked = Properties.Settings.Default.ExportGPS;
			chkExportJpeg.Checked = Properties.Settings.Default.ExportJPEG;
			chkViewAllowSpeed.Checked = Properties.Settings.Default.PrintAllowedSpeed;
			chkViewPatrolSpeed.Checked = Properties.Settings.Default.PrintPatrolSpeed;
			chkViewRecordSpeed.Checked = Properties.Settings.Default.PrintRecordedSpeed;
			// Indexes into the three items the designer adds, in their order: satellite, hybrid,
			// then maps.
			cbMapKind.SelectedIndex = Properties.Settings.Default.MapKind;
			btFolder.Text = Properties.Settings.Default.MapCacheFolder;
			chkUseCache.Checked = Properties.Settings.Default.UseMapCache;
			chkAgente.Checked = Properties.Settings.Default.ExportAgent ;
			// The numeric mask "f0" shows the stored integer with no decimal places.
			txCache.EditValue = Properties.Settings.Default.MapCache;
			chkShowNotesOnPic.Checked = Properties.Settings.Default.ShowJPegComment ;
			chkNoCoordsOnPic.Checked = Properties.Settings.Default.NoJpegCoords ;
			chkNoXMLExport.Checked = Properties.Settings.Default.NoExportXML;
			chkExportSingleZip.Checked = Properties.Settings.Default.ExportSingleZip;
			chkShowProgressiveNr.Checked = Properties.Settings.Default.PrintProgressivePhoto;
			FillListLicBox ();
			// Removing before adding leaves exactly one handler per event. LoadSettings runs from
			// OnLoad and again on every external settings change, so plain += would stack
			// duplicate handlers.
			Properties.Settings.Default.PropertyChanged -= Default_PropertyChanged;
			Properties.Settings.Default.PropertyChanged += Default_PropertyChanged;
			zuneSettingPage1.HelpRequested -= zuneSettingPage1_HelpRequested;
			zuneSettingPage1.HelpRequested += zuneSettingPage1_HelpRequested;
			zuneSettingPage2.HelpRequested -= zuneSettingPage2_HelpRequested;
			zuneSettingPage2.HelpRequested += zuneSettingPage2_HelpRequested;

		}
        private void zuneSettingPage2_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
			// Opens help keyed on this control's type and marks the event handled so it goes no
			// further up the control chain.
			MainFrame.HelpSystem(this.GetType());
			hlpevent.Handled = true;
		}

        private void zuneSettingPage1_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
			MainFrame.HelpSystem(this.GetType());
			hlpevent.Handled=true;
		}

        private void Default_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
			// Reloads every control when a setting changes outside this page. It skips the reload
			// while a handler here is saving, because the page already shows that value.
			if (!bImaSaving)
				LoadSettings();
        }

        protected override void OnLoad(EventArgs e)
		{
			string product = Program.GetAssemblyAttribute<AssemblyTitleAttribute> (a => a.Title);
			string copyright = Program.GetAssemblyAttribute<AssemblyCopyrightAttribute> (a => a.Copyright);
			string version = Assembly.GetExecutingAssembly ().GetName ().Version.ToString ();

			// Settings load first; the designer texts of the two labels then serve as format
			// strings for the assembly values.
			LoadSettings ();

			labelCaption.Text = String.Format (labelCaption.Text, product.ToUpper ());
			labelMessage.Text = String.Format (labelMessage.Text, product, copyright, version);
			base.OnLoad (e);
		}

		void FillListLicBox ()
		{
			// Rebuilds the list from scratch on each call; if ValidYuv returns no devices, a
			// single placeholder line appears instead of an empty list.
			List<string> devices = Program.ValidYuv ();
			listBox1.Items.Clear ();
			foreach (string el in devices) {
				listBox1.Items.Add (el);
				
			}
			if (listBox1.Items.Count == 0) {
				listBox1.Items.Add ("(nessuna apparecchiatura autorizzata)");
			}
		}
		public string GetResourceTextFile ( string filename )
		{
			string result = string.Empty;

			// The resource name is the namespace prefix plus the file name, e.g. "PublicKey.xml"
			// becomes "Vizier_XML.PublicKey.xml". If no resource has that name, the stream is null
			// and the StreamReader constructor throws.
			using (Stream stream = GetType ().Assembly.GetManifestResourceStream ( "Vizier_XML." + filename ))
			using(StreamReader sr = new StreamReader ( stream ))
			{
				result = sr.ReadToEnd();
			}
			return result;

		}
		protected override void OnKeyDown ( KeyEventArgs e )
		{
			base.OnKeyDown ( e );
		}

		private void btImportLic_Click ( object sender, EventArgs e )
		{
			string filename = null;
			// Picks the dialog: the Ookii Vista-style dialog on this branch, the Windows API Code
			// Pack common dialog otherwise; both leave filename null when cancelled.
			if (Program.IsWindowsXP)
			{
				using (VistaOpenFileDialog ofd = new VistaOpenFileDialog())
				{
					ofd.Title = "Importa licenza";
					ofd.DefaultExt = ".lic";
					ofd.Filter = "File licenza|*.lic||";
					if (ofd.ShowDialog() == DialogResult.OK)
					{
						try
						{

							filename = ofd.FileName;
						}
						catch (Exception)
						{
						}
					}
				}
			}
			else
			{
				using (CommonOpenFileDialog ofd = new CommonOpenFileDialog())
				{
					// A fixed cookie lets the common dialog keep its own remembered folder and
					// state, apart from other dialogs in the application.
					ofd.CookieIdentifier = new Guid("{6C0CFA30-F00E-4BB6-B754-A3D0E12AEE3D}");
					ofd.EnsureReadOnly = true;
					ofd.Title = "Importa licenza";
					ofd.DefaultExtension = ".lic";
					ofd.Filters.Add(new CommonFileDialogFilter("File licenza", ".lic"));
					if (ofd.ShowDialog() == CommonFileDialogResult.Ok)
					{
						try
						{

							filename = ofd.FileName;
						}
						catch (Exception)
						{
						}
					}
				}
			}

			// A cancelled or empty selection ends the import before any file is read or setting
			// touched.
			if (String.IsNullOrEmpty ( filename ))
			{
				return;
			}

			{
				// Create a new instance of the RSAEncryption class
				RSAEncryption re = new RSAEncryption();
				// Load the Public Key Xml from the embedded resource for decryption
				re.LoadPublicFromXmlString ( GetResourceTextFile ( "PublicKey.xml" ) ) ;
				// Check if the Public Key was loaded or not
				if (re.IsPublicKeyLoaded)
				{
					try
					{
						// now decrypt
						string txt = File.ReadAllText (filename);
						// The license file is base64 text. A read error, bad base64 or failed
						// decryption lands in the catch below, which shows the exception message
						// and saves nothing.
						byte[] encBytes = Convert.FromBase64String (txt) ;
						byte[] encryptedBytes = null;
						encryptedBytes = re.PublicDecryption ( encBytes );

						// Get the string out of the decrypted data
						string asString = System.Text.Encoding.UTF8.GetString ( encryptedBytes );
						// A valid payload starts with "VXML/" and lists device names separated by
						// "/". For example, "VXML/A1/B2" yields A1 and B2, each shown on its own
						// line for confirmation.
						if (asString.StartsWith("VXML/"))
						{
                            string[] list = asString.Substring(5).Split('/');
							string msg = "Le seguenti apparecchiature verranno autorizzate all'utilizzo:" + Environment.NewLine;
							foreach (string s1 in list)
                            {
								msg += s1 + Environment.NewLine;
                            }
							msg += "Proseguire con l'importazione ?";
							if(ZuneMessageBox.Show(this,msg, "Importazione licenza", MessageBoxButtons.YesNo,ZuneForm.MarkerKinds.MessageBox )== DialogResult.Yes)
                            { 
								// Stores the original base64 text, not the decrypted list.
								// bImaSaving is false here, so the settings change reaches
								// Default_PropertyChanged and the reload refreshes the device
								// list.
								Properties.Settings.Default.Licence = txt;
								Properties.Settings.Default.Save ();
							}
						}
                        else
                        {
							MessageBox.Show("Il file licenza non risulta valido.");
                        }
					}
					catch (Exception exp)
					{
						System.Windows.Forms.MessageBox.Show ("An Error occurred while trying to decrypt the data,\nMessage: " + exp.Message);
					}
				}
			}
		}

        private void chkViewAllowSpeed_CheckedChanged(object sender, EventArgs e)
        {
			// Each change handler from here down follows the same pattern: raise bImaSaving, copy
			// one control value into its setting, Save, then clear the flag.
			bImaSaving = true;
			Properties.Settings.Default.PrintAllowedSpeed = chkViewAllowSpeed.Checked;
			Properties.Settings.Default.Save();
			bImaSaving = false;
		}

        private void chkViewPatrolSpeed_CheckedChanged(object sender, EventArgs e)
        {
			bImaSaving = true;
			Properties.Settings.Default.PrintPatrolSpeed = chkViewPatrolSpeed.Checked;
			Properties.Settings.Default.Save();
			bImaSaving = false;
		}

        private void chkExportJpeg_CheckedChanged(object sender, EventArgs e)
        {
			bImaSaving = true;
			Properties.Settings.Default.ExportJPEG = chkExportJpeg.Checked;
			Properties.Settings.Default.Save();
			bImaSaving = false;
		}

        private void chkExportGPS_CheckedChanged(object sender, EventArgs e)
        {
			bImaSaving = true;
			Properties.Settings.Default.ExportGPS = chkExportGPS.Checked;
			Properties.Settings.Default.Save();
			bImaSaving = false;
		}

        private void cbMapKind_SelectedIndexChanged(object sender, EventArgs e)
        {
			bImaSaving = true;
			Properties.Settings.Default.MapKind = cbMapKind.SelectedIndex;
			Properties.Settings.Default.Save();
			bImaSaving = false;
		}

        private void chkViewRecordSpeed_CheckedChanged(object sender, EventArgs e)
        {
			bImaSaving = true;
			Properties.Settings.Default.PrintRecordedSpeed = chkViewRecordSpeed.Checked;
			Properties.Settings.Default.Save();
			bImaSaving = false;
		}

        private void btFolder_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
			string s = AskForFolder ();
			if (s != null)
			{
				// A chained assignment puts the chosen path into the setting and into the box at
				// once; a cancelled dialog leaves both unchanged.
				btFolder.Text = Properties.Settings.Default.MapCacheFolder = s;
				Properties.Settings.Default.Save();
			}
		}

        /// <summary>
        /// Returns the folder chosen for the map cache, or null when the dialog is cancelled.
        /// </summary>
        private string AskForFolder ()
        {
			if (Program.IsWindowsXP)
			{
				using (VistaFolderBrowserDialog fd = new VistaFolderBrowserDialog())
				{
					fd.Description = "Cartella cache mappe";
					if (fd.ShowDialog() == DialogResult.OK)
						return fd.SelectedPath;
				}
			}
			else
			{
				using (CommonOpenFileDialog ofd = new CommonOpenFileDialog())
				{
					ofd.IsFolderPicker = true;
					ofd.Title = "Cartella cache mappe";
					if (ofd.ShowDialog() == CommonFileDialogResult.Ok)
						return ofd.FileName;
				}
			}
			// Reached when either dialog is cancelled, and the caller treats null as "keep the
			// current folder".
			return null;
		}

        private void chkUseCache_CheckedChanged(object sender, EventArgs e)
        {
			bImaSaving = true;
			Properties.Settings.Default.UseMapCache = chkUseCache.Checked;
			Properties.Settings.Default.Save();
			bImaSaving = false;
		}

        private void txCache_EditValueChanged(object sender, EventArgs e)
        {
            try
            {
				bImaSaving = true;
				// The conversion can throw, e.g. for a value beyond the Int32 range; the catch
				// then puts the stored size back in the box, and that reassignment raises this
				// handler again.
				Properties.Settings.Default.MapCache = Convert.ToInt32(txCache.EditValue);
				Properties.Settings.Default.Save();
			}
			catch
            {
				txCache.EditValue = Properties.Settings.Default.MapCache;
            }
			bImaSaving = false;

		}

        private void chkAgente_CheckedChanged(object sender, EventArgs e)
        {
			bImaSaving = true;
			Properties.Settings.Default.ExportAgent = chkAgente.Checked;
			Properties.Settings.Default.Save();
			bImaSaving = false;
		}

        private void chkShowProgressiveNr_CheckedChanged(object sender, EventArgs e)
        {
			bImaSaving = true;
			Properties.Settings.Default.PrintProgressivePhoto = chkShowProgressiveNr.Checked ;
			Properties.Settings.Default.Save();
			bImaSaving = false;
		}

        /// <summary>
        /// An empty override, so this control never raises its own HelpRequested event; help is
        /// served by the page-level handlers above.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            
        }

        private void zuneSettingPage1_WorkingArea_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
			MainFrame.HelpSystem(this.GetType());
			hlpevent.Handled = true;
		}

        private void chkExportSingleZip_CheckedChanged(object sender, EventArgs e)
        {
			bImaSaving = true;
			Properties.Settings.Default.ExportSingleZip = chkExportSingleZip.Checked;
			Properties.Settings.Default.Save();
			bImaSaving = false;
		}

        private void chkNoXMLExport_CheckedChanged(object sender, EventArgs e)
        {
			bImaSaving = true;
			Properties.Settings.Default.NoExportXML = chkNoXMLExport.Checked;
			Properties.Settings.Default.Save();
			bImaSaving = false;
		}

        private void chkNoCoordsOnPic_CheckedChanged(object sender, EventArgs e)
        {
			bImaSaving = true;
			Properties.Settings.Default.NoJpegCoords = chkNoCoordsOnPic.Checked;
			Properties.Settings.Default.Save();
			bImaSaving = false;
		}

        private void chkShowNotesOnPic_CheckedChanged(object sender, EventArgs e)
        {
			bImaSaving = true;
			Properties.Settings.Default.ShowJPegComment = chkShowNotesOnPic.Checked;
			Properties.Settings.Default.Save();
			bImaSaving = false;
		}
    }
}
