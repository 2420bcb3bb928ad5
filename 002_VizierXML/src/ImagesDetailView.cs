/*
 * Shows one frame at a time from a list of image items, with its speeds, device, coordinates and
 * direction, next to a map. LoadImage decodes the item's file into a YUVImage, fills the labels,
 * renders the picture with the current contrast, brightness and gamma factors, centres the map on
 * the frame and adds or extends a pushpin. SetImages must fill ImageItemsList before the arrow
 * keys or the viewer's ImageNext event can step through it. Clicking a label flips one saved
 * setting, and the settings' PropertyChanged event re-runs LoadFromSettings, which restyles the
 * labels, reconfigures the map provider and redraws. The text boxes write back into the current
 * item's YuvExtData or into shared fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DevExpress.XtraMap;
using static ZuneFramework.Forms.ZuneImagesGroupSlider;
using ZuneFramework.Extensions;
using System.Drawing.Imaging;
using DevExpress.Map;
using DevExpress.XtraMap.Native;
using DevExpress.XtraMap.Drawing;

namespace Vizier_XML
{
    public partial class ImagesDetailView : UserControl
    {
        /// <summary>
        /// Written by txAgent_TextChanged on every edit. Because it is static, one value is shared
        /// by every instance of this control and can be read without a reference to one.
        /// </summary>
        public static string Agente = string.Empty;

        public ImagesDetailView()
        {
            InitializeComponent();

            // Each slider change divides the slider value by 10 to get a factor and redraws the
            // frame with all three factors.
            trackBrightness.ValueChanged += new EventHandler(trackBrightness_ValueChanged);
            trackContrast.ValueChanged += new EventHandler(trackContrast_ValueChanged);
            trackGamma.ValueChanged += new EventHandler(trackGamma_ValueChanged);

            // Releasing the right mouse button on a slider sets it back to 10, which is a factor
            // of 1.0. That assignment fires ValueChanged, which redraws the frame.
            trackBrightness.MouseUp += new MouseEventHandler(trackBrightness_MouseUp);
            trackContrast.MouseUp += new MouseEventHandler(trackContrast_MouseUp);
            trackGamma.MouseUp += new MouseEventHandler(trackGamma_MouseUp);

            // Only labelAllowed, labelPatrol and labelComment also follow EnabledChanged. The
            // other clickable labels get just the hover effect and a click toggle.
            labelAllowed.MouseEnter += new EventHandler(labelfake_MouseEnter);
            labelAllowed.MouseLeave += new EventHandler(labelfake_MouseLeave);
            labelAllowed.EnabledChanged += new EventHandler(labelfake_EnabledChanged);
            labelAllowed.Click += new EventHandler(labelAllowed_Click);

            labelPatrol.MouseEnter += new EventHandler(labelfake_MouseEnter);
            labelPatrol.MouseLeave += new EventHandler(labelfake_MouseLeave);
            labelPatrol.EnabledChanged += new EventHandler(labelfake_EnabledChanged);
            labelPatrol.Click += new EventHandler(labelPatrol_Click);

            labelRecorded.MouseEnter += new EventHandler(labelfake_MouseEnter);
            labelRecorded.MouseLeave += new EventHandler(labelfake_MouseLeave);
            labelRecorded.Click += new EventHandler(labelRecorded_Click);

            labelCoordinates.MouseEnter += new EventHandler(labelfake_MouseEnter);
            labelCoordinates.MouseLeave += new EventHandler(labelfake_MouseLeave);
            labelCoordinates.Click += new EventHandler(labelCoordinates_Click);

            labelAgent.MouseEnter += new EventHandler(labelfake_MouseEnter);
            labelAgent.MouseLeave += new EventHandler(labelfake_MouseLeave);
            labelAgent.Click +=new EventHandler(labelAgent_Click);

            labelPhoto.MouseEnter += new EventHandler(labelfake_MouseEnter);
            labelPhoto.MouseLeave += new EventHandler(labelfake_MouseLeave);
            labelPhoto.Click += new EventHandler(labelPhoto_Click);

            labelLoc.MouseEnter += new EventHandler(labelfake_MouseEnter);
            labelLoc.MouseLeave += new EventHandler(labelfake_MouseLeave);
            labelLoc.Click += new EventHandler(labelLoc_Click);

            labelComment.MouseEnter += new EventHandler(labelfake_MouseEnter);
            labelComment.MouseLeave += new EventHandler(labelfake_MouseLeave);
            labelComment.EnabledChanged += new EventHandler(labelfake_EnabledChanged);
            labelComment.Click += new EventHandler(labelComment_Click);
            
            // txComment_TextChanged only stores the text. The frame is redrawn here, once, when
            // focus leaves the box.
            txComment.LostFocus += new EventHandler(txComment_LostFocus);

            // Runs once before the subscription below, so the first label styles and map options
            // already match the stored settings.
            LoadFromSettings();

            Vizier_XML.Properties.Settings.Default.PropertyChanged += new PropertyChangedEventHandler(Default_PropertyChanged);
        }

        /// <summary>
        /// Checks yuv for null because focus can leave the box before any frame has been loaded.
        /// </summary>
        void txComment_LostFocus(object sender, EventArgs e)
        {
            if (Vizier_XML.Properties.Settings.Default.ShowJPegComment && yuv != null)
                imageViewer.Image = yuv.RaiseContrast(contrast, brightness, gamma);
        }

        /// <summary>
        /// Every label click handler follows this pattern: flip one boolean setting and save it.
        /// Assigning the setting raises PropertyChanged, which reaches Default_PropertyChanged and
        /// restyles the label through LoadFromSettings.
        /// </summary>
        void labelComment_Click(object sender, EventArgs e)
        {
            Vizier_XML.Properties.Settings.Default.ShowJPegComment =
                !Vizier_XML.Properties.Settings.Default.ShowJPegComment;
            Vizier_XML.Properties.Settings.Default.Save();
        }

        void labelPhoto_Click(object sender, EventArgs e)
        {
            Vizier_XML.Properties.Settings.Default.PrintProgressivePhoto =
                !Vizier_XML.Properties.Settings.Default.PrintProgressivePhoto;
            Vizier_XML.Properties.Settings.Default.Save();
        }

        void labelAgent_Click(object sender, EventArgs e)
        {
            Vizier_XML.Properties.Settings.Default.ExportAgent =
                !Vizier_XML.Properties.Settings.Default.ExportAgent;
            Vizier_XML.Properties.Settings.Default.Save();
        }

        void labelCoordinates_Click(object sender, EventArgs e)
        {
            Vizier_XML.Properties.Settings.Default.ExportGPS =
                !Vizier_XML.Properties.Settings.Default.ExportGPS;
            Vizier_XML.Properties.Settings.Default.Save();
        }

        void labelRecorded_Click(object sender, EventArgs e)
        {
            Vizier_XML.Properties.Settings.Default.PrintRecordedSpeed =
                !Vizier_XML.Properties.Settings.Default.PrintRecordedSpeed;
            Vizier_XML.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Any settings change re-runs the whole LoadFromSettings, including changes made elsewhere
        /// in the program. So label styles, map kind, cache options and the rendered frame all
        /// follow the new values.
        /// </summary>
        private void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            LoadFromSettings();
        }

        /// <summary>
        /// A flag that is on shows its label in regular style and WindowText colour, and a flag
        /// that is off shows it struck out in GrayText. new Font(font, style) keeps the family and
        /// size and replaces only the style.
        /// </summary>
        private void LoadFromSettings()
        {
            labelAllowed.Font = new System.Drawing.Font(labelAllowed.Font, Vizier_XML.Properties.Settings.Default.PrintAllowedSpeed ? FontStyle.Regular : FontStyle.Strikeout);
            labelAllowed.ForeColor = Vizier_XML.Properties.Settings.Default.PrintAllowedSpeed ? SystemColors.WindowText : SystemColors.GrayText;

            labelPatrol.Font = new System.Drawing.Font(labelPatrol.Font, Vizier_XML.Properties.Settings.Default.PrintPatrolSpeed ? FontStyle.Regular : FontStyle.Strikeout);
            labelPatrol.ForeColor = Vizier_XML.Properties.Settings.Default.PrintPatrolSpeed ? SystemColors.WindowText : SystemColors.GrayText;

            labelRecorded.Font = new System.Drawing.Font(labelPatrol.Font, Vizier_XML.Properties.Settings.Default.PrintRecordedSpeed ? FontStyle.Regular : FontStyle.Strikeout);
            labelRecorded.ForeColor = Vizier_XML.Properties.Settings.Default.PrintRecordedSpeed ? SystemColors.WindowText : SystemColors.GrayText;

            labelCoordinates.Font = new System.Drawing.Font(labelPatrol.Font, Vizier_XML.Properties.Settings.Default.ExportGPS ? FontStyle.Regular : FontStyle.Strikeout);
            labelCoordinates.ForeColor = Vizier_XML.Properties.Settings.Default.ExportGPS ? SystemColors.WindowText : SystemColors.GrayText;

            labelAgent.Font = new System.Drawing.Font(labelPatrol.Font, Vizier_XML.Properties.Settings.Default.ExportAgent ? FontStyle.Regular : FontStyle.Strikeout);
            labelAgent.ForeColor = Vizier_XML.Properties.Settings.Default.ExportAgent ? SystemColors.WindowText : SystemColors.GrayText;

            labelPhoto.Font = new System.Drawing.Font(labelPatrol.Font, Vizier_XML.Properties.Settings.Default.PrintProgressivePhoto ? FontStyle.Regular : FontStyle.Strikeout);
            labelPhoto.ForeColor = Vizier_XML.Properties.Settings.Default.PrintProgressivePhoto ? SystemColors.WindowText : SystemColors.GrayText;
            
            labelComment.Font = new System.Drawing.Font(labelComment.Font, Vizier_XML.Properties.Settings.Default.ShowJPegComment ? FontStyle.Regular : FontStyle.Strikeout);
            labelComment.ForeColor = Vizier_XML.Properties.Settings.Default.ShowJPegComment ? SystemColors.WindowText : SystemColors.GrayText;

            // Any exception while reading the layers or setting provider options is swallowed.
            // This includes First() throwing when the map has no layers, and in that case the
            // redraw below still runs.
            try
            {
                ImageTilesLayer t = mapControl1.Layers.First() as ImageTilesLayer;
                if (t != null)
                {
                    BingMapDataProvider d = t.DataProvider as BingMapDataProvider;
                    if (d != null)
                    {
                        // MapKind 0, 1 and 2 are the settings combo's satellitare, ibrida and
                        // mappe: Area, Hybrid and Road. Any other value leaves the current kind
                        // unchanged.
                        if (Vizier_XML.Properties.Settings.Default.MapKind == 0) d.Kind = BingMapKind.Area;
                        if (Vizier_XML.Properties.Settings.Default.MapKind == 1) d.Kind = BingMapKind.Hybrid;
                        if (Vizier_XML.Properties.Settings.Default.MapKind == 2) d.Kind = BingMapKind.Road;

                        // The disk cache is set up only when the configured size is above zero.
                        if (Vizier_XML.Properties.Settings.Default.UseMapCache
                            && !String.IsNullOrEmpty(Vizier_XML.Properties.Settings.Default.MapCacheFolder)
                            && Vizier_XML.Properties.Settings.Default.MapCache > 0)
                        {
                            d.CacheOptions.DiskFolder = Vizier_XML.Properties.Settings.Default.MapCacheFolder;
                            // Cached tiles expire after 180 days.
                            d.CacheOptions.DiskExpireTime = new TimeSpan(180, 0, 0, 0);
                            d.CacheOptions.DiskLimit = Vizier_XML.Properties.Settings.Default.MapCache;
                        }
                        else
                        {
                            // Only the limit is reset here. A folder and expiry time set by an
                            // earlier call stay as they were.
                            d.CacheOptions.DiskLimit = 0;
                        }
                    }
                }
            }
            catch (Exception) { }

            // Redraws with the current factors so that a changed ShowJPegComment setting shows at
            // once.
            if (yuv != null)
                imageViewer.Image = yuv.RaiseContrast(contrast, brightness, gamma);
        }

        /// <summary>
        /// These fields hold the coordinates and address of the last lookup that completed. They
        /// start at 0,0, so a frame at exactly 0,0 gets the empty cached address and no request is
        /// sent.
        /// </summary>
        double lastLat = 0, lastLon = 0;

        string lastaddr = "";
        /// <summary>
        /// Looks up an address for the current frame's coordinates through the Bing Maps REST
        /// Locations service and puts it in txLoc. When no frame is loaded, the box is left empty.
        /// </summary>
        void labelLoc_Click(object sender, EventArgs e)
        {
            UseWaitCursor = true;

            // Cleared first, so the box shows no address from another frame while it waits. A
            // failed lookup puts the text back and says so.
            string typed = txLoc.Text;
            txLoc.Text = string.Empty;

            try
            {
                if (yuv != null)
                {
                    // When the coordinates are the same as the last completed lookup, the cached
                    // address is reused and nothing is requested. The return still runs the
                    // finally block, so the wait cursor is cleared.
                    if (yuv.LatitudeAsDouble == lastLat && yuv.LongitudeAsDouble == lastLon)
                    {
                        txLoc.Text = lastaddr;
                        return;
                    }
                    
                    string key = "YOUR_BING_MAPS_KEY";

                    // ToString follows the current culture, so a decimal comma such as "45,46"
                    // becomes "45.46" for the URL. The query asks for an XML answer.
                    string q = string.Format("http://dev.virtualearth.net/REST/v1/Locations/{0},{1}?o=xml&c=it&key={2}",
                      new object[] { yuv.LatitudeAsDouble.ToString().Replace(",", "."),
                                     yuv.LongitudeAsDouble.ToString().Replace(",", "."),
                                     key});
                    // XmlTextReader fetches the URL and reads it in a stream on the UI thread, so
                    // the form waits until the service answers or fails.
                    XmlTextReader r = new XmlTextReader(q);
                    r.DtdProcessing = DtdProcessing.Ignore;
                    string addr = "";
                    bool addrline = false;
                    bool locality = false;
                    // Each flag marks that the next text node belongs to an AddressLine or a
                    // Locality element. For AddressLine "Via Roma 1" followed by Locality
                    // "Milano", the result is "Via Roma 1 (Milano)". With no AddressLine, the
                    // result is the locality alone. A later AddressLine replaces whatever was
                    // built before it.
                    while (r.Read())
                    {
                        switch (r.NodeType)
                        {
                            case XmlNodeType.Element:
                                if (r.Name == "AddressLine")
                                    addrline = true;
                                if (r.Name == "Locality")
                                    locality = true;
                                break;
                            case XmlNodeType.Text:
                                if (addrline)
                                {
                                    addr = r.Value;
                                    addrline = false;
                                }
                                if (locality)
                                {
                                    // An empty Locality text leaves the flag set, so the next
                                    // non-empty text node is taken as the locality.
                                    if (!string.IsNullOrEmpty(r.Value))
                                    {
                                        if (!string.IsNullOrEmpty(addr))
                                            addr = string.Format("{0} ({1})", addr, r.Value);
                                        else
                                            addr = r.Value;
                                        locality = false;
                                    }
                                }
                                break;
                            case XmlNodeType.XmlDeclaration:
                            case XmlNodeType.ProcessingInstruction:
                                break;
                            case XmlNodeType.Comment: break;
                            case XmlNodeType.EndElement: break;
                        }
                    }

                    // The cache is updated only after the whole response has been read. A failure
                    // partway leaves the previous cached lookup in place.
                    lastLat = yuv.LatitudeAsDouble;
                    lastLon = yuv.LongitudeAsDouble;

                    lastaddr = addr;

                    // Setting the text fires txLoc_TextChanged, which copies the address to every
                    // listed item at the same coordinates.
                    txLoc.Text = addr;
                }
            }
            catch (Exception ex)
            {
                // Puts back the text that was in the box before the click, then shows the
                // exception message.
                txLoc.Text = typed;
                ZuneFramework.Forms.ZuneMessageBox.Show(this, "Ricerca indirizzo non riuscita:\r\n" + ex.Message, "Indirizzo");
            }
            finally { UseWaitCursor = false; }
        }

        void labelPatrol_Click(object sender, EventArgs e)
        {
            Vizier_XML.Properties.Settings.Default.PrintPatrolSpeed =
                !Vizier_XML.Properties.Settings.Default.PrintPatrolSpeed;
            Vizier_XML.Properties.Settings.Default.Save();
        }

        void labelAllowed_Click(object sender, EventArgs e)
        {
            Vizier_XML.Properties.Settings.Default.PrintAllowedSpeed =
                !Vizier_XML.Properties.Settings.Default.PrintAllowedSpeed;
            Vizier_XML.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Syncs the colour and strikeout style with Enabled in the same way LoadFromSettings does
        /// for the settings flags.
        /// </summary>
        private void labelfake_EnabledChanged(object sender, EventArgs e)
        {
            Label l = sender as Label;
            Color c = l.Enabled ? SystemColors.WindowText : SystemColors.GrayText;
            l.ForeColor = c;
            l.Font = new System.Drawing.Font(l.Font, l.Enabled ? FontStyle.Regular : FontStyle.Strikeout);
        }

        /// <summary>
        /// Removes the hover underline. Strikeout is read from the current font and kept, so a
        /// label for a disabled flag stays struck out after the pointer leaves.
        /// </summary>
        private void labelfake_MouseLeave(object sender, EventArgs e)
        {
            Label l = sender as Label;
            if ((l.Font.Style & FontStyle.Strikeout) == FontStyle.Strikeout)
                l.Font = new System.Drawing.Font(l.Font, FontStyle.Strikeout);
            else
                l.Font = new System.Drawing.Font(l.Font, FontStyle.Regular);
            l.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Adds an underline and a hand cursor so the label looks like a link, and keeps any
        /// strikeout already on the font.
        /// </summary>
        private void labelfake_MouseEnter(object sender, EventArgs e)
        {
            Label l = sender as Label;
            if ((l.Font.Style & FontStyle.Strikeout) == FontStyle.Strikeout)
                l.Font = new System.Drawing.Font(l.Font, FontStyle.Underline | FontStyle.Strikeout);
            else
                l.Font = new System.Drawing.Font(l.Font, FontStyle.Underline);
            l.Cursor = Cursors.Hand;
        }

        private void trackGamma_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                trackGamma.Value = 10;
            }
        }

        private void trackContrast_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                trackContrast.Value = 10;
            }
        }

        private void trackBrightness_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                trackBrightness.Value = 10;
            }
        }

        /// <summary>
        /// The designer sets the gamma slider's minimum to 1 and leaves the default maximum of 10,
        /// so gamma runs from 0.1 to 1.0. Brightness and contrast run from 0 to 20, which gives
        /// factors from 0.0 to 2.0. All three sliders start at 10, a factor of 1.0.
        /// </summary>
        private void trackGamma_ValueChanged(object sender, EventArgs e)
        {
            gamma = trackGamma.Value / 10f;
            imageViewer.Image = yuv.RaiseContrast(contrast, brightness, gamma);
        }

        private void trackContrast_ValueChanged(object sender, EventArgs e)
        {
            contrast = trackContrast.Value / 10f;
            imageViewer.Image = yuv.RaiseContrast(contrast, brightness, gamma);
        }

        private void trackBrightness_ValueChanged(object sender, EventArgs e)
        {
            brightness = trackBrightness.Value / 10f;
            imageViewer.Image = yuv.RaiseContrast(contrast, brightness, gamma);
        }

        /// <summary>
        /// The operations ChangeImage accepts. Reset puts all three factors back to 1.0.
        /// </summary>
        public enum ImageOp
        {
            Contrast, Brightness, Gamma, Reset
        }

        private YUVImage yuv;
        private bool bLockImage;
        private float contrast = 1f;
        private float brightness = 1f;
        private float gamma = 1f;

        /// <summary>
        /// Steps the factors without moving the sliders, so slider positions and the factors in use
        /// can differ afterwards. Brightness and contrast go up by 0.1 per call, and once past 2.0
        /// they jump to -2.0 and climb again. Gamma goes down by 0.1 per call and returns to 1.0
        /// once it drops below 0.
        /// </summary>
        public void ChangeImage(ImageOp op)
        {
            if (op == ImageOp.Brightness)
            {
                brightness += 0.1f;
                if (brightness > 2.0f) brightness = -2.0f;
            }
            if (op == ImageOp.Contrast)
            {
                contrast += 0.1f;
                if (contrast > 2.0f) contrast = -2.0f;
            }
            if (op == ImageOp.Gamma)
            {
                gamma -= 0.1f;
                if (gamma < 0.0f) gamma = 1.0f;
            }

            if (op == ImageOp.Reset)
            {
                contrast = brightness = gamma = 1.0f;
            }

            imageViewer.Image = yuv.RaiseContrast(contrast, brightness, gamma);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The map starts at zoom level 12. The viewer and map handlers are attached here, on
            // load, and not in the constructor.
            mapControl1.ZoomLevel = 12;
            imageViewer.DoubleClick += new EventHandler(imageViewer_DoubleClick);
            mapControl1.DoubleClick += new EventHandler(mapControl1_DoubleClick);
            mapControl1.MouseClick += new MouseEventHandler(mapControl1_MouseClick);
            imageViewer.ImageNext += new ImageViewer.ImageNextEvent(imageViewer_ImageNext);
        }

        /// <summary>
        /// Moves one step through ImageItemsList from the current item, loads that frame and
        /// selects it in the main window's list. At either end nothing happens. When currentItem is
        /// not in the list, IndexOf gives -1: a step back then does nothing, and a step forward
        /// loads index 0.
        /// </summary>
        private void imageViewer_ImageNext(object sender, bool Previous)
        {
            int i = ImageItemsList.IndexOf(currentItem);
            if (Previous)
            {
                if (i > 0)
                {
                    currentItem = ImageItemsList[i - 1];
                    LoadImage(currentItem);
                    MainFrame.MainWindow.SelectListItem(currentItem);
                }
            }
            else
            {
                if (i < ImageItemsList.Count - 1)
                {
                    currentItem = ImageItemsList[i + 1];
                    LoadImage(currentItem);
                    MainFrame.MainWindow.SelectListItem(currentItem);
                }
            }
        }

        private void mapControl1_DoubleClick(object sender, EventArgs e)
        {
            SwitchPanes();
        }

        private void imageViewer_DoubleClick(object sender, EventArgs e)
        {
            SwitchPanes();
        }

        /// <summary>
        /// Swaps the image viewer and the map between the large and small panels. The map's centre
        /// is saved first and restored afterwards, so the map shows the same point after the move.
        /// The designer puts the viewer in panelBig, so the first swap moves it to the small panel
        /// and sets Locked to true.
        /// </summary>
        private void SwitchPanes()
        {
            CoordPoint p = mapControl1.CenterPoint;
            List<Control> c = new List<Control>();
            foreach (Control ctl in panelSmall.Controls)
                c.Add(ctl);
            panelSmall.Controls.Clear();
            foreach (Control ctl in panelBig.Controls)
                panelSmall.Controls.Add(ctl);
            panelBig.Controls.Clear();
            foreach (Control ctl in c)
                panelBig.Controls.Add(ctl);
            c.Clear();
            bLockImage = !bLockImage;
            imageViewer.Locked = bLockImage;
            mapControl1.CenterPoint = p;
        }

        /// <summary>
        /// Arrow keys browse the frames, Escape goes back to the file list, and Delete removes the
        /// frame after confirmation, except while a text box is being edited. Every key is still
        /// passed to the base class afterwards.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (ActiveControl is TextBoxBase && keyData != Keys.Escape)
                return base.ProcessCmdKey(ref msg, keyData);
            if (keyData == Keys.Right)
            {
                // Right and Down step forward, and Left and Up step back.
                imageViewer_ImageNext(null, false);
            }
            if (keyData == Keys.Left)
            {
                imageViewer_ImageNext(null, true);
            }
            if (keyData == Keys.Escape)
            {
                MainFrame.MainWindow.ShowFilesList();
            }
            
            if (keyData == Keys.Down)
            {
                imageViewer_ImageNext(null, false);
            }
            if (keyData == Keys.Up)
            {
                imageViewer_ImageNext(null, true);
            }
            if (keyData == Keys.Delete)
            {
                // After confirmation, removes the pushpin whose Information is this frame, then
                // removes the item from the main window's list, then steps forward. A frame that
                // was only added to another pin's tooltip has no pin of its own, so no pin is
                // removed for it.
                if (ZuneFramework.Forms.ZuneMessageBox.Show(this, "Eliminare il fotogramma ?\r\n\r\nI files non verranno cancellati dal computer, ma solamente dalla lista", "Elimina", MessageBoxButtons.YesNo, ZuneFramework.Forms.ZuneForm.MarkerKinds.MessageBox) == DialogResult.Yes)
                {
                    if (mapControl1.Layers.Count > 1)
                    {
                        MapItemStorage s = (mapControl1.Layers[1] as VectorItemsLayer).Data as MapItemStorage;
                        MapPushpin p = s.Items.Find(new Predicate<MapItem>(delegate(MapItem m) { return (m is MapPushpin) && ((m as MapPushpin).Information as ImageItem) == currentItem; })) as MapPushpin;
                        if (p != null)
                        {
                            s.Items.Remove(p);
                        }
                    }
                    MainFrame.MainWindow.DeleteListItem(currentItem);
                    imageViewer_ImageNext(null, false);
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

       protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Returning true for every character and every key makes the control take all keys, arrows
        /// included, as input instead of leaving them to dialog navigation.
        /// </summary>
        protected override bool IsInputChar(char charCode)
        {
            return true;
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return true;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        /// <summary>
        /// currentItem is cleared while the file loads and the fields are filled, so the TextChanged
        /// handlers change neither the previous item's data nor the frames at the same spot.
        /// </summary>
        private void LoadImage(ImageItem item)
        {
            // LoadYUV reads the item's file. Every field shown below comes from the decoded
            // header.
            currentItem = null;
            yuv = new YUVImage();
            yuv.LoadYUV(item.OriginalFileName);

            // dddd is the full weekday name in the current culture, followed by the date and a
            // 24-hour time.
            lbDate.Text = string.Format("{0:dddd, dd/MM/yyyy HH:mm:ss}", yuv.When);
            imageViewer.Text = yuv.Serial;
            lbDevice.Text = string.Format("{0} {1}", yuv.Instrument, yuv.Serial);
            lbRecSpeed.Text = string.Format("{0} km/h", yuv.DetectedSpeed);
            lbPatrolSpeed.Text = string.Format("{0} km/h", yuv.PoliceSpeed);
            lbAllowedSpeed.Text = string.Format("{0} km/h", yuv.SpeedLimit);
            lbCoord.Text = string.Format("{0} {1}", yuv.Latitude, yuv.Longitude);
            // Pads the photo number to six digits, so 42 is shown as "000042".
            lbFoto.Text = string.Format("{0:000000}", yuv.PhotoIndex);
            // Direction 0 is shown as "allontanamento", and any other value as "avvicinamento".
            lbDir.Text = (yuv.Direction == 0 ? "allontanamento" : "avvicinamento");
            lbStradario.Text = yuv.Position;

            // When the Tag is not a YuvExtData, txLoc and txPlate keep the previous frame's text.
            YuvExtData dt = item.Tag as YuvExtData;
            if (dt != null)
            {
                txLoc.Text = string.IsNullOrEmpty(dt.Location) ? string.Empty : dt.Location;
                txPlate.Text = string.IsNullOrEmpty(dt.Plate) ? string.Empty : dt.Plate;
            }
            currentItem = item;

            imageViewer.Image =  yuv.RaiseContrast(contrast, brightness, gamma);
            mapControl1.CenterPoint = new GeoPoint(yuv.LatitudeAsDouble, yuv.LongitudeAsDouble);

            // The pushpins live in the second layer. The designer already adds two layers, so the
            // new layer is created only for a map that has just the tile layer.
            VectorItemsLayer v = null;
            if (mapControl1.Layers.Count == 1)
            {
                v = new VectorItemsLayer();
                mapControl1.Layers.Add(v);
            }
            else
                v = mapControl1.Layers[1] as VectorItemsLayer;

            if (v.Data == null)
            {
                MapItemStorage s = new MapItemStorage();
                v.Data = s;
            }
            MapItemStorage st = v.Data as MapItemStorage;

            // When a pin already has this item as its Information, nothing is added or extended.
            if (st.Items.Find(new Predicate<MapItem>(delegate(MapItem m) { return (m is MapPushpin) && ((m as MapPushpin).Information as ImageItem) == item; })) is MapPushpin)
            {
                return;
            }
            
            // Another frame taken at the centre point just set shares that frame's pin. The pin's
            // text becomes "..." and this frame is added as a line to its tooltip. Lines are added
            // until the tooltip reaches 512 characters, and after that a single "..." line ends
            // it.
            MapPushpin p = st.Items.Find(new Predicate<MapItem>(delegate(MapItem m) { return (m is MapPushpin) && (m as MapPushpin).Location == mapControl1.CenterPoint; })) as MapPushpin;
            if (p != null)
            {
                p.Text = "...";
                if (string.IsNullOrEmpty(p.ToolTipPattern))
                    p.ToolTipPattern = string.Format("Foto {0}: {1} km/h", yuv.PhotoIndex, yuv.DetectedSpeed);
                else
                    if (p.ToolTipPattern.Length < 512)
                        p.ToolTipPattern = p.ToolTipPattern + Environment.NewLine + string.Format("Foto {0}: {1} km/h", yuv.PhotoIndex, yuv.DetectedSpeed);
                    else
                        if (!p.ToolTipPattern.EndsWith("..."))
                            p.ToolTipPattern = p.ToolTipPattern + Environment.NewLine + "...";
                return;
            }

            // A new pin shows the recorded speed, and Information links it back to the item so
            // that map clicks and deletes can find it.
            MapPushpin g = new MapPushpin();
            g.Location = mapControl1.CenterPoint;
            g.Text = string.Format("{0}", yuv.DetectedSpeed);
            g.ToolTipPattern = string.Format("Fotogramma {0} {1} km/h", yuv.PhotoIndex, yuv.DetectedSpeed);
            g.Information = item;
            st.Items.Add(g);
        }

        private ImageItem currentItem;
        private List<ImageItem> ImageItemsList = new List<ImageItem>();

        public ImageItem CurrentItem { get { return currentItem; } }
        public YUVImage CurrentImage { get { return yuv; } }
        /// <summary>
        /// Returns an empty string while no item is current, which includes the time LoadImage
        /// spends filling the fields.
        /// </summary>
        public string CurrentImageFileName { get { if (currentItem == null) return string.Empty; return currentItem.OriginalFileName; } }

        /// <summary>
        /// Replaces the navigation list with a copy of the array, then loads the given item. If
        /// that item is not in the array, navigation starts from index -1, as described in
        /// imageViewer_ImageNext.
        /// </summary>
        internal void SetImages(ImageItem item, ImageItem[] items)
        {
            ImageItemsList.Clear();
            ImageItemsList.AddRange(items);
            LoadImage(item);
        }

        private void mapControl1_MapItemClick(object sender, MapItemClickEventArgs e)
          {
        }

        /// <summary>
        /// Clicking a pushpin loads the item stored in it, which is the first frame placed at that
        /// spot. Unlike arrow navigation, this does not change the selection in the main window's
        /// list.
        /// </summary>
        private void mapControl1_MouseClick(object sender, MouseEventArgs e)
        {
            MapHitInfo hi = mapControl1.CalcHitInfo(e.Location);
            if (hi.InMapPushpin)
            {
                MapPushpin p = hi.MapPushpin;
                LoadImage(p.Information as ImageItem);
            }
        }

        private void txAgent_TextChanged(object sender, EventArgs e)
        {
            Agente = txAgent.Text;
        }

        /// <summary>
        /// Copies the location text to every listed item whose YuvExtData coordinates equal the
        /// current frame's decoded coordinates, so frames at one spot share one address. The
        /// current item is updated only through this match.
        /// </summary>
        private void txLoc_TextChanged(object sender, EventArgs e)
        {
            if (CurrentItem != null)
            {
                YuvExtData dt = CurrentItem.Tag as YuvExtData;
                if (dt != null)
                {
                    if (this.ImageItemsList != null)
                    {
                        foreach (ImageItem item in ImageItemsList.FindAll(new Predicate<ImageItem>(delegate(ImageItem i)
                          {
                              return i.Tag is YuvExtData &&
                              (i.Tag as YuvExtData).Latitude == CurrentImage.LatitudeAsDouble &&
                              (i.Tag as YuvExtData).Longitude == CurrentImage.LongitudeAsDouble;
                          })))
                        {
                            YuvExtData d = item.Tag as YuvExtData;
                            if (d != null)
                                d.Location = txLoc.Text;
                        }
                    }
                    else
                        dt.Location = txLoc.Text;
                }
            }
        }

        /// <summary>
        /// Unlike the location, the plate is stored only on the current item.
        /// </summary>
        private void txPlate_TextChanged(object sender, EventArgs e)
        {
            if (CurrentItem != null)
            {
                YuvExtData dt = CurrentItem.Tag as YuvExtData;
                if (dt != null)
                {
                    dt.Plate = txPlate.Text;
                }
            }
        }

        /// <summary>
        /// F1 opens the help for this control's type, and Handled keeps the request from going on
        /// to the parent controls.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            MainFrame.HelpSystem(this.GetType());
            hevent.Handled = true;
        }

        /// <summary>
        /// Stores the comment text on MainFrame on every keystroke.
        /// </summary>
        private void txComment_TextChanged(object sender, EventArgs e)
        {
            MainFrame.CurrentComment = txComment.Text;
        }

        /// <summary>
        /// Besides the designer components, disposes the loaded YUVImage and the current item and
        /// clears both references.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                if (yuv != null)
                {
                    yuv.Dispose();
                    yuv = null;
                }
                if (currentItem != null)
                {
                    currentItem.Dispose();
                    currentItem = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
