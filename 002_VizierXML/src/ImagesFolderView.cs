/*
 * Lists .yuv frames as thumbnails and turns either the selected frames or every listed frame into
 * an export: an XML per frame in a mirrored folder tree, a single ZIP archive, or one landscape
 * PDF. Each export copies its items into an array, then works on its own thread. On that thread it
 * loads each frame into a YUVImage and copies agent, location and plate from the item's YuvExtData
 * tag. It also drives the main window's progress bar. Errors go back to the main window's thread
 * through ExportFailed. A double-click raises ImageDetail and ImageItemDetail, and the slider's
 * title hook builds each caption from the same tag data.
 */
namespace Vizier_XML
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using ZuneFramework;
    using ZuneFramework.Forms;
    using ZuneFramework.Media;
    using ZuneFramework.Extensions;
    using System.Threading;
    using System.Diagnostics;
    using System.IO;
    using Atp.Compression;
    using System.Xml.Serialization;

    public partial class ImagesFolderView : UserControl
    {
        /// <summary>
        /// ImageDetail carries the double-clicked file's path and the paths of all listed files;
        /// ImageItemDetail carries the same as slider items, so a handler can move through the rest
        /// of the list.
        /// </summary>
        public event ImageDetailEvent ImageDetail;
        public event ImageItemDetailEvent ImageItemDetail;
        public delegate void ImageDetailEvent(object sender, string img, string[] imgs);
        public delegate void ImageItemDetailEvent(object sender, ZuneImagesGroupSlider.ImageItem item, ZuneImagesGroupSlider.ImageItem[] items);

        public ImagesFolderView()
        {
            InitializeComponent();

            // The caption hook is wired here in the constructor, while the double-click and remove
            // handlers are only attached in OnLoad.
            this.zuneImagesGroupSlider1.CustomItemTitle += zuneImagesGroupSlider1_CustomItemTitle;
        }

        /// <summary>
        /// This runs on a new thread and returns at once, so the caller is not told when the
        /// archive is finished. An exception ends the export, closes the archive and is shown.
        /// </summary>
        public void ExportSelectedItemsSingleZIP(string zipFile)
        {
            new Thread(() =>
            {
                // Declared outside the try so the catch block can close an archive that was
                // already created when the failure happened.
                Zip zip = null;
                try
                {
                    // ToArray copies the selection once on the worker thread, so the loop count
                    // and the progress maximum stay fixed for the whole export.
                    var items = zuneImagesGroupSlider1.SelectedItems.ToArray();
                    MainFrame.MainWindow.ProgressMinValue = 0;
                    MainFrame.MainWindow.ProgressMaxValue = items.Length;
                    // When the NoExportXML setting is true no archive is created, zip stays null,
                    // and null is what each SaveXMLFile call below receives.
                    if (!Properties.Settings.Default.NoExportXML)
                    {
                        zip = new Zip();
                        zip.Create(zipFile);
                    }
                    for (int i = 0; i < items.Length; i++)
                    {
                        // The bar is set before each frame, so with 4 items it shows 0, 1, 2, 3
                        // and never reaches its maximum of 4 before the reset after the loop.
                        MainFrame.MainWindow.ProgressBarValue = i;
                        var item = items[i];

                        // Each frame gets its own YUVImage, disposed at the end of the iteration,
                        // so one decoded frame is held at a time.
                        using (YUVImage yuv = new YUVImage())
                        {
                            yuv.LoadYUV(item.OriginalFileName);
                            var yuvTag = item.Tag as ZuneFramework.Extensions.YuvExtData;
                            // Items whose Tag is not YuvExtData keep what LoadYUV read; tagged
                            // items get the list's location and plate plus the agent held
                            // statically by ImagesDetailView, the same agent for every frame.
                            if (yuvTag != null)
                            {
                                yuv.Agent = ImagesDetailView.Agente;
                                yuv.Location = yuvTag.Location;
                                yuv.Plate = yuvTag.Plate;
                            }

                            // This overload takes the archive, the frame's source path and the
                            // archive's own path together.
                            yuv.SaveXMLFile(zip, item.OriginalFileName, zipFile);
                        }
                    }
                    if (zip != null)
                    {
                        zip.Close();
                    }
                    // The reset runs only after every frame succeeded; after a failure the bar
                    // keeps the index of the frame that failed.
                    MainFrame.MainWindow.ProgressBarValue = 0;
                }
                catch (Exception ex)
                {
                    if (zip != null)
                        zip.Close();
                    ExportFailed(ex);
                }
            }
            ).Start();
        }

        /// <summary>
        /// Same archive export as ExportSelectedItemsSingleZIP, but over every listed item instead
        /// of the selection; it also returns before its thread finishes.
        /// </summary>
        public void ExportAllItemsSingleZIP(string zipFile)
        {
            new Thread(() =>
            {
                Zip zip = null;
                try
                {
                    // Items.items is the slider's full list, copied once so its length matches the
                    // progress maximum.
                    var items = zuneImagesGroupSlider1.Items.items.ToArray();
                    MainFrame.MainWindow.ProgressMinValue = 0;
                    MainFrame.MainWindow.ProgressMaxValue = items.Length;
                    if (!Properties.Settings.Default.NoExportXML)
                    {
                        zip = new Zip();
                        zip.Create(zipFile);
                    }
                    for (int i = 0; i < items.Length; i++)
                    {
                        MainFrame.MainWindow.ProgressBarValue = i;
                        var item = items[i];

                        using (YUVImage yuv = new YUVImage())
                        {
                            yuv.LoadYUV(item.OriginalFileName);
                            var yuvTag = item.Tag as ZuneFramework.Extensions.YuvExtData;
                            if (yuvTag != null)
                            {
                                yuv.Agent = ImagesDetailView.Agente;
                                yuv.Location = yuvTag.Location;
                                yuv.Plate = yuvTag.Plate;
                            }

                            yuv.SaveXMLFile(zip, item.OriginalFileName, zipFile);
                        }
                    }
                    if (zip != null)
                    {
                        zip.Close();
                    }
                    MainFrame.MainWindow.ProgressBarValue = 0;
                }
                catch (Exception ex)
                {
                    if (zip != null)
                        zip.Close();
                    ExportFailed(ex);
                }
            }
            ).Start();
        }

        /// <summary>
        /// Writes one XML per selected frame under expFolder, keeping each frame's path relative to
        /// impFolder, on a thread that returns at once.
        /// </summary>
        public void ExportSelectedItems(string impFolder, string expFolder)
        {
            new Thread(() =>
            {
                try
                {
                    var items = zuneImagesGroupSlider1.SelectedItems.ToArray();
                    MainFrame.MainWindow.ProgressMinValue = 0;
                    MainFrame.MainWindow.ProgressMaxValue = items.Length;
                    for (int i = 0; i < items.Length; i++)
                    {
                        MainFrame.MainWindow.ProgressBarValue = i;
                        var item = items[i];

                        // Substring drops the first impFolder.Length characters, so each path must
                        // begin with impFolder; with impFolder "C:\in\" and file "C:\in\a\f.yuv"
                        // relPath is "a\f.yuv", and expFolder "D:\out" gives "D:\out\a\f.yuv". A
                        // path shorter than impFolder throws, which ends the export through the
                        // catch.
                        string relPath = item.OriginalFileName.Substring(impFolder.Length);
                        string expFile = Path.Combine(expFolder, relPath);

                        using (YUVImage yuv = new YUVImage())
                        {
                            yuv.LoadYUV(item.OriginalFileName);
                            var yuvTag = item.Tag as ZuneFramework.Extensions.YuvExtData;
                            if (yuvTag != null)
                            {
                                yuv.Agent = ImagesDetailView.Agente;
                                yuv.Location = yuvTag.Location;
                                yuv.Plate = yuvTag.Plate;
                            }

                            // This overload takes only the destination path, unlike the archive
                            // overload used by the ZIP exports.
                            yuv.SaveXMLFile(expFile);
                        }
                    }
                    MainFrame.MainWindow.ProgressBarValue = 0;
                }
                catch (Exception ex)
                {
                    // An exception here stops the remaining frames; files already written stay on
                    // disk.
                    ExportFailed(ex);
                }
            }
            ).Start();
        }

        /// <summary>
        /// This is the same as ExportSelectedItems, but for every listed item. An exception stops
        /// the remaining frames and is shown.
        /// </summary>
        public void ExportAllItems(string impFolder, string expFolder)
        {
            new Thread(() =>
            {
                try
                {
                    var items = zuneImagesGroupSlider1.Items.items.ToArray();
                    MainFrame.MainWindow.ProgressMinValue = 0;
                    MainFrame.MainWindow.ProgressMaxValue = items.Length;
                    for (int i = 0; i < items.Length; i++)
                    {
                        MainFrame.MainWindow.ProgressBarValue = i;
                        var item = items[i];

                        string relPath = item.OriginalFileName.Substring(impFolder.Length);
                        string expFile = Path.Combine(expFolder, relPath);

                        using (YUVImage yuv = new YUVImage())
                        {
                            yuv.LoadYUV(item.OriginalFileName);
                            var yuvTag = item.Tag as ZuneFramework.Extensions.YuvExtData;
                            if (yuvTag != null)
                            {
                                yuv.Agent = ImagesDetailView.Agente;
                                yuv.Location = yuvTag.Location;
                                yuv.Plate = yuvTag.Plate;
                            }

                            yuv.SaveXMLFile(expFile);
                        }
                    }
                    MainFrame.MainWindow.ProgressBarValue = 0;
                }
                catch (Exception ex)
                {
                    ExportFailed(ex);
                }
            }
            ).Start();
        }

        /// <summary>
        /// Renders the selected frames into one landscape PDF, saves it to expFile and opens it,
        /// all on a background thread.
        /// </summary>
        public void PDFSelectedItems(string expFile)
        {
            // The outer try covers only creating and starting the thread; errors inside the worker
            // are handled by its own catch and never reach the empty catch below.
            try
            {
                new Thread(() =>
                {
                    try
                    {
                        var items = zuneImagesGroupSlider1.SelectedItems.ToArray();
                        MainFrame.MainWindow.ProgressMinValue = 0;
                        MainFrame.MainWindow.ProgressMaxValue = items.Length;

                        MigraDocCore.DocumentObjectModel.Document document = new MigraDocCore.DocumentObjectModel.Document();
                        document.Info.Title = "Esportazione fotogrammi Vizier_XML";
                        document.Info.Author = Environment.UserName;
                        document.DefaultPageSetup.Orientation = MigraDocCore.DocumentObjectModel.Orientation.Landscape;
                        // Margins are 5 mm on the left, right and top and 38 mm at the bottom.
                        document.DefaultPageSetup.LeftMargin = MigraDocCore.DocumentObjectModel.Unit.FromMillimeter(5);
                        document.DefaultPageSetup.RightMargin = MigraDocCore.DocumentObjectModel.Unit.FromMillimeter(5);
                        document.DefaultPageSetup.TopMargin = MigraDocCore.DocumentObjectModel.Unit.FromMillimeter(5);
                        document.DefaultPageSetup.BottomMargin = MigraDocCore.DocumentObjectModel.Unit.FromMillimeter(38);
                        // All frames go into this single section, so they share the page setup set
                        // above.
                        var section = document.AddSection();
                        for (int i = 0; i < items.Length; i++)
                        {
                            MainFrame.MainWindow.ProgressBarValue = i;
                            var item = items[i];

                            using (YUVImage yuv = new YUVImage())
                            {
                                yuv.LoadYUV(item.OriginalFileName);
                                var yuvTag = item.Tag as ZuneFramework.Extensions.YuvExtData;
                                if (yuvTag != null)
                                {
                                    yuv.Agent = ImagesDetailView.Agente;
                                    yuv.Location = yuvTag.Location;
                                    yuv.Plate = yuvTag.Plate;
                                }

                                var image = section.AddImage(yuv.Image, item.Filename);
                                // The width is the page height minus the top and bottom margins,
                                // 43 mm less than the page height, with each Unit cast to float in
                                // points.
                                image.Width = (float)document.DefaultPageSetup.PageHeight - (float)document.DefaultPageSetup.TopMargin - (float)document.DefaultPageSetup.BottomMargin;
                            }
                        }

                        // Set after all images are added and before rendering, so the render uses
                        // it.
                        document.UseCmykColor = true;

                        MigraDocCore.Rendering.PdfDocumentRenderer pdfDocumentRenderer = new MigraDocCore.Rendering.PdfDocumentRenderer(false);
                        pdfDocumentRenderer.Document = document;
                        pdfDocumentRenderer.RenderDocument();
                        pdfDocumentRenderer.PdfDocument.Save(expFile);
                        // Starting the saved file opens it with the program the shell associates
                        // with it; a failure there is reported like any other export error.
                        Process.Start(expFile);
                    }
                    catch (Exception ex)
                    {
                        ExportFailed(ex);
                    }
                    finally
                    {
                        // Runs after success or failure, so the bar is always cleared once the PDF
                        // work ends.
                        MainFrame.MainWindow.ProgressBarValue = 0;
                    }
                }
                ).Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same PDF export as PDFSelectedItems, but over every listed item instead of the
        /// selection.
        /// </summary>
        public void PDFAllItems(string expFile)
        {
            try
            {
                new Thread(() =>
                {
                    try
                    {
                        var items = zuneImagesGroupSlider1.Items.items.ToArray();
                        MainFrame.MainWindow.ProgressMinValue = 0;
                        MainFrame.MainWindow.ProgressMaxValue = items.Length;

                        MigraDocCore.DocumentObjectModel.Document document = new MigraDocCore.DocumentObjectModel.Document();
                        document.Info.Title = "Esportazione fotogrammi Vizier_XML";
                        document.Info.Author = Environment.UserName;
                        document.DefaultPageSetup.Orientation = MigraDocCore.DocumentObjectModel.Orientation.Landscape;
                        document.DefaultPageSetup.LeftMargin = MigraDocCore.DocumentObjectModel.Unit.FromMillimeter(5);
                        document.DefaultPageSetup.RightMargin = MigraDocCore.DocumentObjectModel.Unit.FromMillimeter(5);
                        document.DefaultPageSetup.TopMargin = MigraDocCore.DocumentObjectModel.Unit.FromMillimeter(5);
                        document.DefaultPageSetup.BottomMargin = MigraDocCore.DocumentObjectModel.Unit.FromMillimeter(38);
                        var section = document.AddSection();
                        for (int i = 0; i < items.Length; i++)
                        {
                            MainFrame.MainWindow.ProgressBarValue = i;
                            var item = items[i];

                            using (YUVImage yuv = new YUVImage())
                            {
                                yuv.LoadYUV(item.OriginalFileName);
                                var yuvTag = item.Tag as ZuneFramework.Extensions.YuvExtData;
                                if (yuvTag != null)
                                {
                                    yuv.Agent = ImagesDetailView.Agente;
                                    yuv.Location = yuvTag.Location;
                                    yuv.Plate = yuvTag.Plate;
                                }

                                var image = section.AddImage(yuv.Image, item.Filename);
                                image.Width = (float)document.DefaultPageSetup.PageHeight - (float)document.DefaultPageSetup.TopMargin - (float)document.DefaultPageSetup.BottomMargin;
                            }
                        }

                        document.UseCmykColor = true;

                        MigraDocCore.Rendering.PdfDocumentRenderer pdfDocumentRenderer = new MigraDocCore.Rendering.PdfDocumentRenderer(false);
                        pdfDocumentRenderer.Document = document;
                        pdfDocumentRenderer.RenderDocument();
                        pdfDocumentRenderer.PdfDocument.Save(expFile);
                        Process.Start(expFile);
                    }
                    catch (Exception ex)
                    {
                        ExportFailed(ex);
                    }
                    finally
                    {
                        MainFrame.MainWindow.ProgressBarValue = 0;
                    }
                }
                ).Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Tells the user, on the main window's thread, that an export or the opening of its file
        /// failed.
        /// </summary>
        private static void ExportFailed(Exception ex)
        {
            // BeginInvoke queues the message box on the main window's thread and returns without
            // waiting, so the worker thread can end right after reporting.
            MainFrame.MainWindow.BeginInvoke(new MethodInvoker(() => ZuneMessageBox.Show(MainFrame.MainWindow, "Errore durante l'esportazione:\r\n" + ex.Message, "Esporta")));
        }

        private void zuneImagesGroupSlider1_CustomItemTitle(object sender, ZuneImagesGroupSlider.FieldArg arg)
        {
            // Items without a YuvExtData tag keep the title the slider would show by default.
            var itemTag = arg.Item.Tag as YuvExtData;
            if (itemTag != null)
            {
                // Placeholders are reordered, so PhotoIndex 2, speed 87, plate "ab12cd" and
                // location "Nord" give "2: <when> - 87 km/h AB12CD Nord", with the time as
                // day/month/year and 24-hour clock.
                arg.Value = string.Format("{4}: {0:dd/MM/yyyy HH:mm:ss} - {1} km/h {2} {3}", itemTag.When, itemTag.Speed, itemTag.Plate.ToUpper(), itemTag.Location, itemTag.PhotoIndex);
            }
        }

        /// <summary>
        /// Each read builds a new list from the current selection, so changing the returned list
        /// leaves the slider untouched.
        /// </summary>
        public List<string> SelectedFiles
        {
            get
            {
                List<string> files = new List<string>();
                foreach (var item in zuneImagesGroupSlider1.SelectedItems)
                {
                    files.Add(item.OriginalFileName);
                }
                return files;
            }
        }

        /// <summary>
        /// Counts the current selection without building the list that SelectedFiles returns.
        /// </summary>
        public int SelectedFilesCount
        {
            get
            {
                return zuneImagesGroupSlider1.SelectedItems.Count;
            }
        }

        public int FilesCount
        {
            get
            {
                return zuneImagesGroupSlider1.Items.Count;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Attached on load rather than in the constructor; each OnLoad call adds one more
            // subscription.
            this.zuneImagesGroupSlider1.DoubleClickImage += new ZuneImagesGroupSlider.DoubleClickItemEvent(zuneImagesGroupSlider1_DoubleClickImage);
            this.zuneImagesGroupSlider1.RemoveImageRequest += new ZuneImagesGroupSlider.RemoveImageRequestEvent(zuneImagesGroupSlider1_RemoveImageRequest);
        }

        void zuneImagesGroupSlider1_RemoveImageRequest(object sender, ZuneImagesGroupSlider.ImageItem[] item)
        {
            if (ZuneMessageBox.Show(this, "Eliminare i fotogrammi selezionati ?\r\n\r\nI files non verranno cancellati dal computer, ma solamente dalla lista", "Elimina", MessageBoxButtons.YesNo, ZuneMessageBox.MarkerKinds.MessageBox) == DialogResult.Yes)
            {
                // Deletion goes by the slider's current selection, not by the item array passed
                // in, and happens only after the user answers Yes.
                this.zuneImagesGroupSlider1.DeleteSelectedItems();
            }
        }

        public void LoadFolders(string fld)
        {
            // The allowed codes are stored in a static field before AddFolder, so they apply to
            // this load and to every slider that reads them.
            ZuneImagesGroupSlider.YUVAllowedCodes = Program.ValidYuv();
            this.zuneImagesGroupSlider1.AddFolder(fld, true, "*.yuv");
        }

        public void SelectListItem(ZuneImagesGroupSlider.ImageItem it)
        {
            // Selects the given item and brings it into view in the slider.
            this.zuneImagesGroupSlider1.SelectAndShowItem(it);
        }

        void zuneImagesGroupSlider1_DoubleClickImage(object sender, ZuneImagesGroupSlider.ImageItem item)
        {
            if (this.ImageDetail != null)
            {
                // ImageDetail is raised before ImageItemDetail, and each gets arrays rebuilt from
                // the slider on every double-click.
                this.ImageDetail(this, item.OriginalFileName, this.zuneImagesGroupSlider1.FilesAsArray());
            }
            if (this.ImageItemDetail != null)
            {
                this.ImageItemDetail(this, item, this.zuneImagesGroupSlider1.ItemsAsArray());
            }
        }

        internal void DeleteItem(ZuneImagesGroupSlider.ImageItem it)
        {
            // Removes one item from the slider's list; the caller decides which one.
            this.zuneImagesGroupSlider1.DeleteItem(it);
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            MainFrame.HelpSystem(this.GetType());
            // Marking the request handled stops it from passing on to the parent control after the
            // help for this control's type is shown.
            hevent.Handled = true;
        }
    }
}
