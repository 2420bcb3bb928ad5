/*
 * Runs the main window, which swaps three pages inside panelPages: a list of frames loaded from a
 * folder, a detail view of one frame, and a settings page. Each page is created on first use,
 * added to panelPages once, and afterwards only hidden or shown. HidePages hides every page before
 * one is shown, and back is enabled only on the detail and settings pages. The left menu loads a
 * folder into ImportFolder and the list; the right menu exports listed or selected frames as XML
 * or PDF, asking for targets through dialogs chosen by Program.IsWindowsXP.
 */
using System;
using System.Windows.Forms;
using Ookii.Dialogs;
using ZuneFramework.Forms;
using static ZuneFramework.Forms.ZuneImagesGroupSlider;

namespace Vizier_XML
{
    public partial class MainFrame : ZuneForm
    {
        /// <summary>
        /// Set by the constructor and reset to null by Dispose, so it is null before the form
        /// exists and after it is disposed.
        /// </summary>
        public static MainFrame MainWindow = null;
        public static String CurrentComment = String.Empty;

        /// <summary>
        /// The three pages stay null until first shown; a null folderView means no list has been
        /// shown yet, which SelectListItem, DeleteListItem and the export menu check for.
        /// </summary>
        private ImagesFolderView folderView;
        private ImagesDetailView detailView;
        private SettingsView settingsView;

        // Public Method //
        public void SelectListItem(ImageItem it)
        {
            // Before the list page exists there is nothing to select, so the call does nothing.
            if (folderView != null)
                folderView.SelectListItem(it);
        }
        public void DeleteListItem(ImageItem it)
        {
            if (folderView != null)
                folderView.DeleteItem(it);
        }
        public void ShowFilesList()
        {
            // Hiding first also disables back; the list is the root page, so back stays disabled
            // below as well.
            HidePages();
            if (folderView == null)
            {
                folderView = new ImagesFolderView();
                folderView.Dock = DockStyle.Fill;
                panelPages.Controls.Add(folderView);
                // Subscribed inside the null check so the handler is attached once, however often
                // the list is shown again.
                folderView.ImageItemDetail += new ImagesFolderView.ImageItemDetailEvent(folderView_ImageItemDetail);
            }
            folderView.Visible = true;
            picBack.Enabled = false;
        }

        /// <summary>
        /// Raised by the list page with the chosen frame and the set it belongs to; the detail page
        /// is reused across calls and only gets new images each time.
        /// </summary>
        private void folderView_ImageItemDetail(object sender, ImageItem item, ImageItem[] items)
        {
            HidePages();
            if (detailView == null)
            {
                detailView = new ImagesDetailView();
                detailView.Dock = DockStyle.Fill;
                panelPages.Controls.Add(detailView);
            }
            detailView.Visible = true;
            picBack.Enabled = true;
            detailView.SetImages(item, items);
        }

        /// <summary>
        /// The folder of the last load; the folder exports pass it on as the source folder.
        /// </summary>
        public String ImportFolder = String.Empty;
        public MainFrame()
        {
            // Set before anything else, so code run while the form builds can already reach it.
            MainWindow = this;

            // create those controls here to remove "first-showing" delay //
            using (ImagesDetailView idvLoader = new ImagesDetailView())
            {
                idvLoader.Visible = false;
            }

            InitializeComponent();
            // The menus are wired after InitializeComponent because the panels do not exist before
            // it.
            zuneMenuPanel1.OnItemClick += new ZuneMenuPanel.ItemClick(zuneMenuPanel1_OnItemClick);
            zuneMenuPanel2.OnItemClick += new ZuneMenuPanel.ItemClick(zuneMenuPanel2_OnItemClick);

            // The back picture uses three images (hover, enabled and disabled); leaving restores
            // the enabled one.
            picBack.MouseEnter += delegate { picBack.Image = Properties.Resources.back_small_hover; };
            picBack.MouseLeave += delegate { picBack.Image = Properties.Resources.back_small_enabled; };

            // Keeps the image in step with Enabled, which HidePages and the page methods toggle.
            picBack.EnabledChanged += delegate { picBack.Image = picBack.Enabled ? Properties.Resources.back_small_enabled : Properties.Resources.back_small_disabled; };

            // Back always returns to the list; if settings were opened before any folder was
            // loaded, this creates an empty list page.
            picBack.Click += delegate { ShowFilesList(); };

        }

        /// <summary>
        /// Ids follow the designer captions: 1 and 3 act on the selected frames, 2 and 4 on all
        /// frames; 1 and 2 write XML, 3 and 4 write PDF. Each branch needs a list page with at
        /// least one matching frame, otherwise the click does nothing.
        /// </summary>
        private void zuneMenuPanel2_OnItemClick(object sender, ZuneFramework.Forms.ZuneMenuPanel.LabelInfo item)
        {
            if (item.Id == 1 && folderView != null && folderView.SelectedFilesCount > 0)
            {
                // ExportSingleZip picks one ZIP file for the whole export instead of loose files
                // in a chosen folder.
                if (Properties.Settings.Default.ExportSingleZip)
                {
                    string zipFilename = AskForZipFile("{A6B46AB1-1A79-450C-B3B3-B16F653BA91F}");
                    // AskForZipFile returns null on cancel or on any failure, and then the export
                    // is skipped.
                    if (!String.IsNullOrEmpty(zipFilename))
                    {
                        folderView.ExportSelectedItemsSingleZIP(zipFilename);
                    }
                }
                else
                {
                    String folder = AskForFolder("{F1C1C441-AC0F-4ED4-85C1-693B8EB507B6}");
                    if (folder != null)
                    {
                        // ImportFolder is the source root and folder the target; both come from
                        // AskForFolder and so end with a separator.
                        folderView.ExportSelectedItems(ImportFolder, folder);
                    }
                }
            }
            if (item.Id == 2 && folderView != null && folderView.FilesCount > 0)
            {
                if (Properties.Settings.Default.ExportSingleZip)
                {
                    string zipFilename = AskForZipFile("{A6B46AB1-1A79-450C-B3B3-B16F653BA91F}");
                    if (!String.IsNullOrEmpty(zipFilename))
                    {
                        folderView.ExportAllItemsSingleZIP(zipFilename);
                    }
                }
                else
                {
                    String folder = AskForFolder("{F1C1C441-AC0F-4ED4-85C1-693B8EB507B6}");
                    if (folder != null)
                    {
                        folderView.ExportAllItems(ImportFolder, folder);
                    }
                }


            }
            if (item.Id == 3 && folderView != null && folderView.SelectedFilesCount > 0)
            {

                // Any failure while building or showing the dialog is swallowed, so a failed PDF
                // export leaves the window as it was.
                try
                {
                    if (Program.IsWindowsXP)
                    {
                        using (VistaSaveFileDialog sf = new VistaSaveFileDialog())
                        {
                            sf.Title = "Esporta PDF";
                            sf.DefaultExt = ".pdf";
                            sf.Filter = "PDF|*.pdf||";
                            if (sf.ShowDialog() == DialogResult.OK)
                            {
                                // The export runs on its own thread, which shows its errors.
                                try
                                {
                                    folderView.PDFSelectedItems(sf.FileName);

                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                    else
                    {
                        using (var cd = new Microsoft.WindowsAPICodePack.Dialogs.CommonSaveFileDialog())
                        {
                            // The cookie lets the shell dialog keep its own remembered state under
                            // this GUID; the PDF dialogs for selected and for all frames share it.
                            cd.CookieIdentifier = new Guid("{6C0CFA30-F00E-4BB6-B754-A3D0E12AEE3D}");
                            cd.EnsureReadOnly = true;
                            cd.Title = "Esporta PDF";
                            cd.DefaultExtension = ".pdf";
                            cd.Filters.Add(new Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogFilter("PDF", ".pdf"));
                            if (cd.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
                            {
                                try
                                {
                                    folderView.PDFSelectedItems(cd.FileName);

                                }
                                catch (Exception)
                                {
                                }
                            }
                        }

                    }
                }
                catch
                {

                }

            }
            // Same as Id 3 but over every listed frame, so it checks FilesCount instead of
            // SelectedFilesCount.
            if (item.Id == 4 && folderView != null && folderView.FilesCount > 0)
            {

                try
                {
                    if (Program.IsWindowsXP)
                    {
                        using (VistaSaveFileDialog sf = new VistaSaveFileDialog())
                        {
                            sf.Title = "Esporta PDF";
                            sf.DefaultExt = ".pdf";
                            sf.Filter = "PDF|*.pdf||";
                            if (sf.ShowDialog() == DialogResult.OK)
                            {
                                try
                                {
                                    folderView.PDFAllItems(sf.FileName);

                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                    else
                    {
                        using (var cd = new Microsoft.WindowsAPICodePack.Dialogs.CommonSaveFileDialog())
                        {
                            cd.CookieIdentifier = new Guid("{6C0CFA30-F00E-4BB6-B754-A3D0E12AEE3D}");
                            cd.EnsureReadOnly = true;
                            cd.Title = "Esporta PDF";
                            cd.DefaultExtension = ".pdf";
                            cd.Filters.Add(new Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogFilter("PDF", ".pdf"));
                            if (cd.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
                            {
                                try
                                {
                                    folderView.PDFAllItems(cd.FileName);

                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Returns the chosen ZIP path, or null on cancel or when anything throws, for example a
        /// guid string that is not a valid GUID. The guid is used only by the shell dialog branch,
        /// as its cookie; the older dialog does not take it.
        /// </summary>
        public string AskForZipFile(string guid)
        {
            try
            {
                if (Program.IsWindowsXP)
                {
                    using (VistaSaveFileDialog sf = new VistaSaveFileDialog())
                    {
                        sf.Title = "Esporta ZIP";
                        sf.DefaultExt = ".zip";
                        sf.Filter = "ZIP|*.zip||";
                        if (sf.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                return sf.FileName;

                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                else
                {
                    using (var cd = new Microsoft.WindowsAPICodePack.Dialogs.CommonSaveFileDialog())
                    {
                        cd.CookieIdentifier = new Guid(guid);
                        cd.EnsureReadOnly = true;
                        cd.Title = "Esporta ZIP";
                        cd.DefaultExtension = ".zip";
                        cd.Filters.Add(new Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogFilter("ZIP", ".zip"));
                        if (cd.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
                        {
                            try
                            {
                                return cd.FileName;
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                }
            }
            catch
            {
            }
            // Reached on cancel and after any swallowed exception.
            return null;
        }

        /// <summary>
        /// Returns the chosen folder ending with a separator, so that the exports can cut it off
        /// the front of each frame's path, or null when the dialog is cancelled or anything
        /// throws. The guid is used as in AskForZipFile.
        /// </summary>
        public string AskForFolder(string guid)
        {
            try
            {
                if (Program.IsWindowsXP)
                {
                    using (VistaFolderBrowserDialog fd = new VistaFolderBrowserDialog())
                    {
                        fd.Description = "Scegli la cartella";
                        if (fd.ShowDialog() == DialogResult.OK)
                        {
                            // TrimEnd followed by the append leaves exactly one trailing
                            // separator: "C:\Foto" and "C:\Foto\" both become "C:\Foto\".
                            return fd.SelectedPath.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                        }
                    }
                }
                else
                {
                    using (var cd = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog())
                    {
                        cd.CookieIdentifier = new Guid(guid);
                        // In folder mode the open dialog returns the chosen folder in FileName.
                        cd.IsFolderPicker = true;
                        cd.Title = "Scegli la cartella";
                        if (cd.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
                        {
                            return cd.FileName.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                        }
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Callers show one page right after this and re-enable back themselves when that page is
        /// not the list.
        /// </summary>
        private void HidePages()
        {
            foreach (Control c in panelPages.Controls)
            {
                c.Visible = false;
            }
            picBack.Enabled = false;
        }

        /// <summary>
        /// Gives the same answer as Program.IsWindowsXP: false on Win32NT from version 5.2 upward
        /// (6.1 and 5.2 give false), true for 5.1, 5.0 and any platform that is not Win32NT.
        /// </summary>
        public static bool IsWindowsXP
        {
            get
            {
                if (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT)
                {
                    // Vista: 6.00  XP: 5.02  2000: 5.00
                    if (System.Environment.OSVersion.Version.Major > 5)
                    {
                        return false;
                    }
                    else if ((System.Environment.OSVersion.Version.Major == 5) && (System.Environment.OSVersion.Version.Minor >= 2))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Id 1 is the only item of the left menu.
        /// </summary>
        private void zuneMenuPanel1_OnItemClick(object sender, ZuneFramework.Forms.ZuneMenuPanel.LabelInfo item)
        {
            if (item.Id == 1)
            {
                String folder = AskForFolder("{A6B311AF-8BC3-428D-B5F4-2CC2F7525A3E}");
                if (folder != null)
                {
                    // ImportFolder is replaced only after a folder is chosen, so cancelling keeps
                    // the previous folder and list.
                    ImportFolder = folder;
                    HidePages();
                    // ShowFilesList creates the list page if needed and hides the other pages
                    // again.
                    ShowFilesList();
                    // folderView is non-null here because ShowFilesList creates it.
                    folderView.LoadFolders(ImportFolder);
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // BeginInvoke queues DoneSplash on the form's message loop, so the splash shown by
            // Program.Main stays up until loading has finished and queued messages are processed.
            BeginInvoke(new MethodInvoker(DoneSplash));
        }

        private void DoneSplash()
        {
            DevExpress.XtraSplashScreen.SplashScreenManager.HideImage();
        }

        /// <summary>
        /// Same lazy pattern as the other pages; back is enabled so the user can return to the
        /// list.
        /// </summary>
        private void linkSettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            HidePages();
            if (settingsView == null)
            {
                settingsView = new SettingsView();
                settingsView.Dock = DockStyle.Fill;
                panelPages.Controls.Add(settingsView);
            }
            settingsView.Visible = true;
            picBack.Enabled = true;
        }

        /// <summary>
        /// Wraps the type's full name in brackets, e.g. "[Vizier_XML.MainFrame]", and hands it to
        /// the string overload.
        /// </summary>
        public static void HelpSystem(Type link)
        {
            HelpSystem(String.Format("[{0}]", link));
        }

        public static void HelpSystem(String link)
        {
            // Opens the manual's web page with the system's default handler; a failure to start it
            // is swallowed.
            try
            {
                // Show help
                System.Diagnostics.Process.Start(@"http://www.manuals.example/manuals/vizierxml/");
            }
            catch
            {
            }
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            HelpSystem(GetType());
            // Marking the event handled stops it from going on to the parent control.
            hevent.Handled = true;
        }



        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // Clearing the static reference means the disposed form can no longer be reached
                // through MainWindow.
                MainWindow = null;
            }
            base.Dispose(disposing);
        }
    }
}
