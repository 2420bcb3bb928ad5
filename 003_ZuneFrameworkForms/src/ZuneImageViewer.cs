/*
 * Shows a full-window photo slideshow drawn with Direct2D on a WinForms control hosted on a parent
 * form. Pictures are requested through the ChangeImage event. InternalImage decodes each one and
 * converts it to RGBA on a worker thread, then the UI thread turns it into a Direct2D bitmap and
 * appends it to Images. A 25 ms timer drives everything that moves: it cross-fades the entries of
 * Images, counts down the slideshow and the auto-hide of the on-screen controls, and invalidates
 * so OnPaint redraws through ControlRender. Mouse, wheel and keys map onto NextImage,
 * PreviousImage, play/pause, full screen and CloseViewer, which removes the control from its
 * parent and disposes it.
 */
using System;
using System.Linq;
using System.Data;
using System.Web.UI;
using System.Drawing;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Threading;
using System.ComponentModel; 
using SharpDX;
using SharpDX.Windows;
using SharpDX.DXGI;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using Resource = SharpDX.DXGI.Resource;
using Bitmap = SharpDX.Direct2D1.Bitmap;
using RectangleF = SharpDX.RectangleF;
using AlphaMode = SharpDX.Direct2D1.AlphaMode;
using System.Collections.Generic;
using ZuneFramework.EXIF;

namespace ZuneFramework
{
	namespace Forms
	{
		/// <summary>
		/// Images runs from oldest to newest: the last entry is the picture being shown, and
		/// earlier ones are fading out. Everything runs on the UI thread except
		/// InternalImage.LoadImageAsync, which hands its result back through Invoke.
		/// </summary>
		public class ZuneImageViewer : RenderControl
		{
			/// <summary>
			/// Backing field of ParentForm; CloseViewer, the title-bar buttons and FullScreen
			/// dereference it, so it must be set before any of them is used.
			/// </summary>
			public Form parentForm;
			/// <summary>
			/// Padding that CloseViewer gives back to the parent form when the viewer goes away.
			/// </summary>
			public Padding ParentPadding;
			private Bitmap Texture;
			private Bitmap GradientTexture;
			private Bitmap BigArrow;
			private Bitmap BigArrowHover;
			private Bitmap BigArrowOnly;
			private Bitmap ControlCircle;
			private Bitmap ArrowLeft;
			private Bitmap ArrowRight;
			private Bitmap Play;
			private Bitmap Pause;
			private Bitmap FullScreenButton;
			private Bitmap FullScreenHover;
			private Bitmap CloseButton;
			private Bitmap CloseButtonHover;
			/// <summary>
			/// Title-bar button images in normal form and hover (H) form. SysIco/SysIcoH are drawn
			/// in rcSysMin, and SysMin/SysMax share rcSysMax depending on FullScreen.
			/// </summary>
			private Bitmap SysMin, SysMinH, SysMax, SysMaxH, SysIco, SysIcoH, SysClose, SysCloseH;
			public SharpDX.Direct2D1.Factory Factory2D { get; private set; }
			public SharpDX.DirectWrite.Factory FactoryDWrite { get; private set; }
			/// <summary>
			/// Window render target bound to this control's handle; every Direct2D bitmap here,
			/// image textures included, is created against it and drawn through it.
			/// </summary>
			public WindowRenderTarget RenderTarget2D { get; private set; }
			/// <summary>
			/// Clear colour of each frame, stored as floats in 0..1 for Direct2D.
			/// </summary>
			Color4 backColor = Color4.Black;
			/// <summary>
			/// Largest gap between the width and height scale ratios for which ScaleImageEx fills
			/// the control instead of fitting the picture inside it; zero or less turns filling
			/// off.
			/// </summary>
			double imageAcceptableFixer = 0.1;
			[System.ComponentModel.Category("Data")]
			public double ImageAcceptableFixer
			{
				get { return imageAcceptableFixer; }
				set
				{
					if (imageAcceptableFixer != value)
					{
						imageAcceptableFixer = value;
						Invalidate();
					}
				}
			}
			public System.Drawing.Color BoardColor
			{
				// Each 0..1 channel is scaled to 0..255 and truncated, so a red of 0.5 reads back
				// as 127.
				get { return System.Drawing.Color.FromArgb((int)(backColor.Alpha * 255), (int)(backColor.Red * 255), (int)(backColor.Green * 255), (int)(backColor.Blue * 255)); }
				// The setter does not invalidate, so the colour shows on the next repaint, and the
				// title-bar button set picked in the constructor stays as it is.
				set { backColor = new Color4((float)value.R / 0xFF, (float)value.G / 0xFF, (float)value.B / 0xFF, (float)value.A / 0xFF); }
			}
			public Form ParentForm
			{
				get
				{
					return this.parentForm;
				}
				set
				{
					this.parentForm = value;
					// A non-null parent turns on the full-screen feature that FullScreen and the
					// full-screen button check through ShowFullScreen.
					if (parentForm != null)
						ShowFullScreen = true;
				}
			}
			/// <summary>
			/// Hit and draw rectangles in control coordinates, all recomputed in OnResize from the
			/// current size.
			/// </summary>
			RectangleF rcPrev;
			RectangleF rcNext;
			RectangleF rcPlay;
			RectangleF rcFull;
			RectangleF rcClose;
			RectangleF rcSysClose;
			RectangleF rcSysMin;
			RectangleF rcSysMax;
			/// <summary>
			/// The one fixed rectangle: the back arrow in the top-left corner, reaching 13 pixels
			/// above the top edge.
			/// </summary>
			RectangleF rcBigArrow = new RectangleF(16, -13, 64, 64);
			/// <summary>
			/// Gate for the FullScreen setter and for drawing and clicking the full-screen button.
			/// </summary>
			bool ShowFullScreen = true;
			/// <summary>
			/// Ticks left before the controls start to hide; 160 ticks of 25 ms is 4 seconds after
			/// the last mouse move, click on empty space or arrow key.
			/// </summary>
			int ControlsTimers = 0;
			/// <summary>
			/// Fade progress, falling from 1 to 0 by 0.03 per tick (about 34 ticks). ControlRender
			/// reads it as opacity when ControlsStatus is 0 and as 1 minus it when ControlsStatus
			/// is 1, so the same fall gives a fade-out or a fade-in.
			/// </summary>
			float ControlsTransparency = 1;
			/// <summary>
			/// 1 while the controls are wanted on screen, 0 once they have timed out.
			/// </summary>
			int ControlsStatus = 1;
            List<InternalImage> Images = new List<InternalImage>();
            /// <summary>
            /// Slideshow countdown in timer ticks; -1 means paused and any value from 0 up means
            /// playing.
            /// </summary>
            int iPlaying = -1;
			public bool bFullScreen;
			private FormBorderStyle previousBorderStyle;
			private FormWindowState previousWindowState;
			private System.Windows.Forms.Timer WTimer;
			/// <summary>
			/// Width in pixels of the edge band that WndProc lets fall through to the window
			/// underneath.
			/// </summary>
			private const int RESIZE_VAL = 8;
			private System.ComponentModel.IContainer components;

			/// <summary>
			/// The render target is created first because every LoadFromBitmap call below needs it;
			/// the chrome bitmaps are then loaded and the animation timer started.
			/// </summary>
			public ZuneImageViewer()
			{
				InitializeComponent();
				this.ResizeRedraw = true;
				InitDirect2DAndDirectWrite();
				GradientTexture = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.bottom_gradient);
				BigArrow = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.big_arrow_grey);
				BigArrowHover = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.big_arrow_white);
				BigArrowOnly = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.white_big_arrow_only);
				ControlCircle = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.circle_white2);
				ArrowLeft = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.arrow_left);
				ArrowRight = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.arrow_right);
				Play = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.play);
				Pause = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.pause_play);
				FullScreenButton = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.fullscreen_grey);
				FullScreenHover = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.fullscreen_white);
				CloseButton = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.close_grey);
				CloseButtonHover = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.close_white);
				// When this runs, backColor still holds its initializer, Black, so the else branch
				// supplies the button set.
				if (backColor == (Color4)SharpDX.Color.White)
				{
					SysMin = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.button_minmode);
					SysMinH = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.button_minmode_hover);
					SysMax = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.button_max);
					SysMaxH = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.button_max_hover);
					SysIco = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.button_iconize);
					SysIcoH = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.button_iconize_hover);
					SysClose = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.button_close);
					SysCloseH = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.button_close_hover);
				}
				else
				{
					SysMin = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.button_minmode_white);
					SysMinH = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.button_minmode_hover_white);
					SysMax = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.button_max_white);
					SysMaxH = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.button_max_hover_white);
					SysIco = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.button_iconize_white);
					SysIcoH = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.button_iconize_hover_white);
					SysClose = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.button_close_white);
					SysCloseH = LoadFromBitmap(this.RenderTarget2D, global::ZuneFramework.Properties.Resources.button_close_hover_white);
				}
				// 40 ticks per second; every tick count used with this timer is in units of 25 ms.
				WTimer = new System.Windows.Forms.Timer() { Interval = 25 };
				WTimer.Tick += (sender, e) =>
				{
					// Records whether anything changed this tick, so idle ticks do not repaint.
					bool used = false;
					try
					{
						// Walks backwards so RemoveAt(i) does not shift entries that are still to
						// be visited.
						for (int i = Images.Count - 1; i >= 0; i--)
						{
							if (Images[i].Texture != null)
							{
								if (Images[i].ImageStatus == InternalImage.ViewStatus.Fade)
								{
									// A step of 0.08 takes an entry from 1 to below 0 in 13 ticks,
									// about a third of a second.
									Images[i].Trans -= 0.08f;
									// The newest entry is never removed here, even when marked
									// Fade, so there is always something left to draw.
									if (Images[i].Trans < 0 && i < Images.Count - 1)
									{
										InternalImage ii = Images[i];
										Images.RemoveAt(i);
										ii.Dispose();
									}
								}
								else if (Images[i].ImageStatus == InternalImage.ViewStatus.Show)
								{
									// A new entry starts at Trans 0; after 13 steps it reaches
									// 1.04, is clamped to 1 and becomes Display, so it fades in
									// while the older entries fade out.
									Images[i].Trans += 0.08f;
									if (Images[i].Trans > 1)
									{
										Images[i].Trans = 1;
										Images[i].ImageStatus = InternalImage.ViewStatus.Display;
									}
								}
								used = true;
							}
						}
					}
					catch
					{

					}
					// When the countdown hits 0 the next picture is requested and the count
					// restarts at 160, which the decrement below turns into 159, so pictures
					// change about every 4 seconds.
					if (iPlaying >= 0)
					{
						if (iPlaying == 0)
						{
							NextImage();
							iPlaying = 20 * 8;
						}
						iPlaying--;
					    
					}
					if (ControlsTimers > 0)
					{
						ControlsTimers--;

						// When the countdown runs out while the controls are shown, status flips
						// to 0 and ControlsTransparency restarts at 1, so ControlRender fades them
						// from full opacity to nothing.
						if ((ControlsTimers == 0) && (ControlsStatus == 1))
						{
							ControlsStatus = 0;
							ControlsTransparency = 1;
							used = true;
						}
					}
					// Serves both fades; once it reaches 0, repainting stops unless images are
					// still animating.
					if (ControlsTransparency > 0f)
					{
						ControlsTransparency -= 0.03f;
						if (ControlsTransparency < 0f)
						{
							ControlsTransparency = 0f;
						}
						used = true;
					}
					if (used)
						Invalidate();
				};
				WTimer.Enabled = true;
				this.Visible = true;
			}

			protected override void OnMouseWheel(MouseEventArgs e)
			{
				// Wheel down (negative delta) goes forward; wheel up goes back.
				if (e.Delta < 0)
					NextImage();
				else  PreviousImage();
				base.OnMouseWheel(e);
			}

			protected override void OnMouseMove(MouseEventArgs e)
			{
				// Taking focus on hover lets keys reach OnKeyDown without a click.
				if (!this.Focused)
					this.Select();
				// Each move restarts the 4-second hide countdown; if the controls were hidden,
				// they start again from opacity 0 and fade in.
				ControlsTimers = 20 * 8;
				if (ControlsStatus == 0)
				{
					ControlsTransparency = 1f;
					ControlsStatus = 1;
					Invalidate();
				}
				base.OnMouseMove(e);
			}
			protected override void OnMouseUp(MouseEventArgs e)
			{
				base.OnMouseUp(e);
				SharpDX.Point ms = new SharpDX.Point(e.X, e.Y);
				 
				// Hit tests run in a fixed order and the first match wins; a click on none of the
				// controls falls to the last branch.
				if (rcBigArrow.Contains(ms) || rcClose.Contains(ms))
				{
					CloseViewer();
				}
				else if (rcPlay.Contains(ms))
				{
					// Starting playback waits 80 ticks, so the first change comes after about 2
					// seconds and later ones every 4.
					if (iPlaying < 0)
						iPlaying = 20 * 4;
					else iPlaying = -1;
					// Only the play button area is repainted, which swaps the play and pause
					// glyphs.
					Invalidate(new System.Drawing.Rectangle((int)rcPlay.Left, (int)rcPlay.Top, (int)rcPlay.Width, (int)rcPlay.Height));
				}
				else if (rcPrev.Contains(ms))
				{
					PreviousImage();
				}
				else if (rcNext.Contains(ms))
				{
					NextImage();
				}
				else if (rcSysClose.Contains(ms))
				{
					// The title-bar buttons act on ParentForm directly, so it must be set.
					ParentForm.Close();
				}
				else if (rcSysMin.Contains(ms))
				{
					ParentForm.WindowState = FormWindowState.Minimized;
				}
				else if (rcSysMax.Contains(ms))
				{
					// The title-bar maximise button and the bottom full-screen button toggle the
					// same FullScreen property.
					FullScreen = !FullScreen;
				}
				else if ((ShowFullScreen) && rcFull.Contains(ms))
				{
					FullScreen = !FullScreen;
				}
				else if ((!rcSysMax.Contains(ms)) && (!rcSysMin.Contains(ms)) && (!rcSysClose.Contains(ms)))
				{
					// A click on empty space wakes the controls the same way a mouse move does,
					// then advances.
					ControlsTimers = 20 * 8;
					if (ControlsStatus == 0)
					{
						ControlsTransparency = 1f;
						ControlsStatus = 1;
						Invalidate();
					}
					NextImage();
				}
			}
			protected override void OnMouseLeave(EventArgs e)
			{
				base.OnMouseLeave(e);
			}

			void InitDirect2DAndDirectWrite()
			{
				// Reading Handle below forces the window handle to be created during construction;
				// the pixel size starts at the client size and OnResize keeps it in step.
				Factory2D = new SharpDX.Direct2D1.Factory();
				FactoryDWrite = new SharpDX.DirectWrite.Factory();
				HwndRenderTargetProperties hwndRenderTargetProperties;
				hwndRenderTargetProperties = new HwndRenderTargetProperties()
				{
					Hwnd = this.Handle,
					PixelSize = new Size2(this.ClientSize.Width, this.ClientSize.Height),
					PresentOptions = PresentOptions.None
				};
				RenderTarget2D = new WindowRenderTarget(
					Factory2D,
					new RenderTargetProperties()
					{
						PixelFormat = new PixelFormat(SharpDX.DXGI.Format.Unknown, SharpDX.Direct2D1.AlphaMode.Premultiplied)
					},
					hwndRenderTargetProperties);
				RenderTarget2D.AntialiasMode = AntialiasMode.PerPrimitive;

				RenderTarget2D.TextAntialiasMode = SharpDX.Direct2D1.TextAntialiasMode.Cleartype;
			}

			/// <summary>
			/// Scales a w×h picture into the mw×mh control by dividing both sides by the larger
			/// ratio, which fits it inside with bars. When the ratios are within
			/// imageAcceptableFixer of each other, the smaller ratio is used, which fills the
			/// control and lets one side overflow. Example: 1600×1080 into 1600×1000 gives rw 1.0
			/// and rh 1.08; the gap of 0.08 is under 0.1, so maxr is 1.0 and the result stays
			/// 1600×1080.
			/// </summary>
			private Size2F ScaleImageEx(float w, float h, float mw, float mh)
			{
				double rw = (double)w / mw;
				double rh = (double)h / mh;
				// Plain fit: 1920×1080 into 1600×1000 gives ratios 1.2 and 1.08, a gap of 0.12, so
				// maxr stays 1.2 and the result is 1600×900.
				double maxr = Math.Max(rw, rh);
				if (imageAcceptableFixer > 0)
				{
					if (Math.Abs(rw - rh) < imageAcceptableFixer)
					{
						maxr = Math.Min(rw, rh);
					}
				}
				return new Size2F((float)(((double)w) / maxr), (float)(((double)h) / maxr));
			}
			/// <summary>
			/// Draws one whole frame: background, the newest three images, then the controls when
			/// they are visible. Any Direct2D failure is swallowed, so a bad frame is silently
			/// skipped.
			/// </summary>
			void ControlRender()
			{
				try
				{
					RenderTarget2D.BeginDraw();
					RenderTarget2D.Clear(backColor);
					RenderTarget2D.AntialiasMode = AntialiasMode.Aliased;
					for (int i = 0; i < Images.Count; i++)
					{
						// Only the last three entries are drawn; with five entries these are
						// indices 2, 3 and 4.
						if (i > Images.Count - 4)
						{
							// The newest image is drawn at its current Trans even at 0; older ones
							// are skipped once they have faded to 0 or below.
							bool last = i == Images.Count - 1;
							if (Images[i].Texture != null)
							{
								// The picture is centred, so an overflowing side from ScaleImageEx
								// gets a negative origin and is clipped evenly, 40 pixels top and
								// bottom in the 1600×1080 example.
								var sz = ScaleImageEx(Images[i].Texture.Size.Width, Images[i].Texture.Size.Height, Width, Height);
								if (last)
									RenderTarget2D.DrawBitmap(Images[i].Texture, new RectangleF((Width - sz.Width) / 2, (Height - sz.Height) / 2, sz.Width, sz.Height), Images[i].Trans, BitmapInterpolationMode.Linear);
								else
								{
									if (Images[i].Trans > 0)
										RenderTarget2D.DrawBitmap(Images[i].Texture, new RectangleF((Width - sz.Width) / 2, (Height - sz.Height) / 2, sz.Width, sz.Height), Images[i].Trans, BitmapInterpolationMode.Linear);
								}
							}
						}
					}
					// Example: just after a mouse move wakes hidden controls, ControlsTransparency
					// is 1 and status is 1, so k is 0; ten ticks later the transparency is 0.7 and
					// k is 0.3.
					float k = ControlsStatus == 0 ? ControlsTransparency : 1 - ControlsTransparency;
					if ((ControlsStatus == 1) || (k > 0))
					{
						// A dark gradient band 300 pixels tall sits behind the bottom controls.
						RenderTarget2D.DrawBitmap(GradientTexture, new RectangleF(0, Height - 300, this.Width, 300), 1f * k, BitmapInterpolationMode.Linear);
						// Hover states come from the live cursor position at paint time, not from
						// a stored one.
						var mpp = this.PointToClient(System.Windows.Forms.Control.MousePosition);
						var mp = new SharpDX.Point(mpp.X, mpp.Y);
						// On hover the back arrow is drawn brighter and gains a third layer.
						if (rcBigArrow.Contains(mp))
						{
							RenderTarget2D.DrawBitmap(BigArrowHover, rcBigArrow, 0.7f * k, BitmapInterpolationMode.Linear);
							RenderTarget2D.DrawBitmap(BigArrow, rcBigArrow, 1f * k, BitmapInterpolationMode.Linear);
							RenderTarget2D.DrawBitmap(BigArrowOnly, rcBigArrow, 1f * k, BitmapInterpolationMode.Linear);
						}
						else
						{
							RenderTarget2D.DrawBitmap(BigArrowHover, rcBigArrow, 0.6f * k, BitmapInterpolationMode.Linear);
							RenderTarget2D.DrawBitmap(BigArrow, rcBigArrow, 0.8f * k, BitmapInterpolationMode.Linear);
						}
						// c is the idle opacity of a button background; h is the hover and glyph
						// opacity.
						var c = 0.6f * k;
						var h = 1f * k;
						if (rcPrev.Contains(mp))
							RenderTarget2D.DrawBitmap(ControlCircle, rcPrev, h, BitmapInterpolationMode.Linear);
						else RenderTarget2D.DrawBitmap(ControlCircle, rcPrev, c, BitmapInterpolationMode.Linear);
						RenderTarget2D.DrawBitmap(ArrowLeft, new RectangleF(rcPrev.Left + 6, rcPrev.Top + 8, 10, 7), h, BitmapInterpolationMode.Linear);
						if (rcPlay.Contains(mp))
							RenderTarget2D.DrawBitmap(ControlCircle, rcPlay, h, BitmapInterpolationMode.Linear);
						else RenderTarget2D.DrawBitmap(ControlCircle, rcPlay, c, BitmapInterpolationMode.Linear);
						// The play glyph shows while paused and the pause glyph while playing; the
						// y offset comes from rcNext, which is on the same row as rcPlay.
						if (iPlaying < 0)
							RenderTarget2D.DrawBitmap(Play, new RectangleF(rcPlay.Left + 9, rcNext.Top + 6, 9, 13), h, BitmapInterpolationMode.Linear);
						else
							RenderTarget2D.DrawBitmap(Pause, new RectangleF(rcPlay.Left + 8, rcNext.Top + 7, 7, 9), h, BitmapInterpolationMode.Linear);
						if (rcNext.Contains(mp))
							RenderTarget2D.DrawBitmap(ControlCircle, rcNext, h, BitmapInterpolationMode.Linear);
						else RenderTarget2D.DrawBitmap(ControlCircle, rcNext, c, BitmapInterpolationMode.Linear);
						RenderTarget2D.DrawBitmap(ArrowRight, new RectangleF(rcNext.Left + 7, rcNext.Top + 8, 10, 7), h, BitmapInterpolationMode.Linear);
						if (ShowFullScreen)
						{
							if (rcFull.Contains(mp))
								RenderTarget2D.DrawBitmap(FullScreenHover, rcFull, h, BitmapInterpolationMode.Linear);
							else RenderTarget2D.DrawBitmap(FullScreenButton, rcFull, h, BitmapInterpolationMode.Linear);
						}
						if (rcClose.Contains(mp))
							RenderTarget2D.DrawBitmap(CloseButtonHover, rcClose, h, BitmapInterpolationMode.Linear);
						else RenderTarget2D.DrawBitmap(CloseButton, rcClose, h, BitmapInterpolationMode.Linear);
						if (rcSysMin.Contains(mp))
							RenderTarget2D.DrawBitmap(SysIcoH, rcSysMin, h, BitmapInterpolationMode.Linear);
						else RenderTarget2D.DrawBitmap(SysIco, rcSysMin, c, BitmapInterpolationMode.Linear);
						if (rcSysClose.Contains(mp))
							RenderTarget2D.DrawBitmap(SysCloseH, rcSysClose, h, BitmapInterpolationMode.Linear);
						else RenderTarget2D.DrawBitmap(SysClose, rcSysClose, c, BitmapInterpolationMode.Linear);
						// In full screen the maximise slot shows the restore image.
						if (rcSysMax.Contains(mp))
							RenderTarget2D.DrawBitmap((FullScreen) ? SysMinH : SysMaxH, rcSysMax, h, BitmapInterpolationMode.Linear);
						else RenderTarget2D.DrawBitmap((FullScreen) ? SysMin : SysMax, rcSysMax, c, BitmapInterpolationMode.Linear);
					}
					RenderTarget2D.EndDraw();
				}
				catch
				{
				}
			}

			/// <summary>
			/// Decodes an image file with GDI+ and returns a Direct2D bitmap on renderTarget, or
			/// null if any step fails.
			/// </summary>
			public static Bitmap LoadFromFile(RenderTarget renderTarget, String file)
			{
				try
				{
					using (var bitmap = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(file))
					{
						System.Drawing.Rectangle sourceArea = new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height);
						BitmapProperties bitmapProperties = new BitmapProperties(new PixelFormat(Format.R8G8B8A8_UNorm, AlphaMode.Premultiplied));
						Size2 size = new Size2(bitmap.Width, bitmap.Height);
						// Four bytes per pixel; output rows are packed back to back with no
						// padding.
						int stride = bitmap.Width * sizeof(int);
						using (var tempStream = new SharpDX.DataStream(bitmap.Height * stride, true, true))
						{
							// Lock System.Drawing.Bitmap
							var bitmapData = bitmap.LockBits(sourceArea, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

							// Convert all pixels 
							for (int y = 0; y < bitmap.Height; y++)
							{
								// Each source row starts at the locked Stride, while output rows
								// follow one another directly.
								int offset = bitmapData.Stride * y;
								for (int x = 0; x < bitmap.Width; x++)
								{
									// Not optimized 
									byte B = System.Runtime.InteropServices.Marshal.ReadByte(bitmapData.Scan0, offset++);
									byte G = System.Runtime.InteropServices.Marshal.ReadByte(bitmapData.Scan0, offset++);
									byte R = System.Runtime.InteropServices.Marshal.ReadByte(bitmapData.Scan0, offset++);
									byte A = System.Runtime.InteropServices.Marshal.ReadByte(bitmapData.Scan0, offset++);
									// Format32bppPArgb keeps each pixel as B, G, R, A in memory;
									// packing R into the low byte and writing the int
									// little-endian gives R, G, B, A, the order R8G8B8A8 expects.
									int rgba = R | (G << 8) | (B << 16) | (A << 24);
									tempStream.Write(rgba);
								}
							}
							bitmap.UnlockBits(bitmapData);
							tempStream.Position = 0;
							return new Bitmap(renderTarget, size, tempStream, stride, bitmapProperties);
						}
					}
				}
				catch
				{
				}
				return null;
			}
			/// <summary>
			/// Does the same conversion as LoadFromFile for a bitmap already in memory, using one
			/// block copy and an in-place byte swap. The caller keeps ownership of bitmap. Returns
			/// null on any failure.
			/// </summary>
			public static Bitmap LoadFromBitmap(RenderTarget renderTarget, System.Drawing.Bitmap bitmap)
			{
				try
				{
					System.Drawing.Rectangle sourceArea = new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height);
					BitmapProperties bitmapProperties = new BitmapProperties(new PixelFormat(Format.R8G8B8A8_UNorm, AlphaMode.Premultiplied));
					Size2 size = new Size2(bitmap.Width, bitmap.Height);
					int stride = bitmap.Width * 4;
					using (var tempStream = new SharpDX.DataStream(bitmap.Height * stride, true, true))
					{
						var bitmapData = bitmap.LockBits(sourceArea, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
						{
							// The block copy takes locked rows as exactly Width*4 bytes apart,
							// which is the case for 32-bit pixels.
							byte[] tmpBytes = new byte[bitmap.Height * stride];
							System.Runtime.InteropServices.Marshal.Copy(bitmapData.Scan0, tmpBytes, 0, tmpBytes.Length);
							const int bytesPerPixel = 4;
							int bmpw = bitmap.Width;
							// Each row touches its own part of tmpBytes, so rows can be swapped in
							// parallel.
							Parallel.For(0, bitmap.Height, 
								(y) =>
								{
									for (var x = 0; x < bmpw; ++x)
									{
										var offset = y * stride + (x * bytesPerPixel);
										// Swapping bytes 0 and 2 turns B, G, R, A into R, G, B, A;
										// green and alpha stay put.
										var t = tmpBytes[offset];
										tmpBytes[offset] = tmpBytes[offset + 2];
										tmpBytes[offset + 2] = t;
									}
								});
							tempStream.WriteRange(tmpBytes, 0, bitmap.Height * stride);
						}
						bitmap.UnlockBits(bitmapData); 

						tempStream.Position = 0;
						return new Bitmap(renderTarget, size, tempStream, stride, bitmapProperties);
					}
				}
				catch
				{
					return null;
				}
			}
			protected override void OnPaint(PaintEventArgs pe)
			{
				// All drawing goes through Direct2D; the base paint is not called.
				ControlRender();
			}

			/// <summary>
			/// Request and reply for ChangeImage. The viewer fills CurrentImage with the newest
			/// picture's index and Previous with the direction; a handler answers by setting
			/// Filename and, if it wants, a new CurrentImage. An empty Filename means there is
			/// nowhere to move.
			/// </summary>
			public class ChangeImageEventArg : IDisposable
			{
				public int CurrentImage;
				public bool Previous;
				public string Filename;
				/// <summary>
				/// The viewer never reads this; Dispose only drops the reference and does not
				/// dispose the image.
				/// </summary>
				public System.Drawing.Image Image;
				public void Dispose()
				{
					Dispose(true);
					GC.SuppressFinalize(this);
				}
				protected virtual void Dispose(bool disposing)
				{
					if (disposing)
					{
						if (Image != null)
						{
							Image = null;
						}
					}
				}
				~ChangeImageEventArg()
				{
					Dispose(false);
				}

				public ChangeImageEventArg(int index)
				{
					Image = null;
					Filename = null;
					CurrentImage = index;
					Previous = false;
				}
				public ChangeImageEventArg(int index, bool prev)
				{
					Image = null;
					Filename = null;
					CurrentImage = index;
					Previous = prev;
				}
			}
			public delegate void ChangeImageEvent(object sender, ChangeImageEventArg arg);
			/// <summary>
			/// Raised on the UI thread by NextImage and PreviousImage, which do nothing while it
			/// has no subscribers.
			/// </summary>
			public event ChangeImageEvent ChangeImage;
			/// <summary>
			/// Trims the oldest entry when there are more than four, then starts a background load.
			/// The new entry joins Images only once its texture is ready, in ii_Load.
			/// </summary>
			public void SetImage(int idx, string fileName)
			{
				if (Images.Count > 4)
				{
					InternalImage ii = Images[0];
					Images.RemoveAt(0);
					ii.Dispose();
				}
                InternalImage i = new InternalImage(this, fileName, idx);
                // The handler is attached before the load starts because LoadImageAsync raises
                // LoadImage from its own thread.
                i.LoadImage += ii_LoadImage;
                i.LoadImageAsync();
            }
			/// <summary>
			/// Runs on the worker thread. Invoke blocks it until the UI thread has built the
			/// Direct2D bitmap, which has to happen there because RenderTarget2D belongs to this
			/// control. IsDisposed is checked again inside because the control can close while the
			/// call waits.
			/// </summary>
			void ii_LoadImage(InternalImage sender, InternalImage.ImageLoadEventArg arg)
			{
				if (!IsDisposed)
				{
					Invoke((MethodInvoker)(() =>
					{
						if (!IsDisposed)
						{
							sender.Texture = new Bitmap(RenderTarget2D, arg.size, arg.tempStream, arg.stride, arg.bitmapProperties);
                            // Direct2D copies the pixels when creating the bitmap, so the stream
                            // can be released at once.
                            arg.tempStream.Close();
                            arg.tempStream.Dispose();
							ii_Load(sender); 
						}
					}));
				}
			}
			/// <summary>
			/// Marks every current entry Fade and appends the new one in its initial Show state, so
			/// the timer cross-fades them. The last load to finish becomes the shown picture.
			/// </summary>
			void ii_Load(InternalImage sender)
			{
				if (!IsDisposed)
				{
					foreach (InternalImage i in Images)
						i.ImageStatus = InternalImage.ViewStatus.Fade;
					Images.Add(sender);
					Invalidate();
				}
			}

			protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
			{
				// Escape is caught here, before key events; returning true keeps it from reaching
				// OnKeyDown.
				if (keyData == Keys.Escape)
				{
					CloseViewer();
					return true;
				}
				return base.ProcessCmdKey(ref msg, keyData);
			}

			/// <summary>
			/// Allows up to 13 entries before trimming the oldest. The InternalImage constructor
			/// wires ii_LoadImage and starts loading by itself, so the new object is not kept here.
			/// </summary>
			public void SetImage(int idx, System.Drawing.Bitmap img)
			{
				if (Images.Count > 12)
				{
					InternalImage ii = Images[0];
					Images.RemoveAt(0);
					ii.Dispose();
				}
				new InternalImage(this, img, idx);
			}

			public void PreviousImage()
			{
				if (ChangeImage != null)
				{
					// With no images yet, the handler receives index 0.
					int current = 0;
					if (Images.Count > 0)
						current = Images[Images.Count - 1].Index;
					using (ChangeImageEventArg arg = new ChangeImageEventArg(current, true))
					{
						ChangeImage(this, arg);
						if (!string.IsNullOrEmpty(arg.Filename))
						{
							SetImage(arg.CurrentImage, arg.Filename);
							// A manual change while playing restarts the full 160-tick wait, so
							// the new picture gets its 4 seconds.
							if (iPlaying >= 0)
								iPlaying = 20 * 8;
						}
					}
				}
			}

			/// <summary>
			/// Same as PreviousImage but with Previous left false; the slideshow tick and clicks on
			/// empty space also call it.
			/// </summary>
			public void NextImage()
			{
				if (ChangeImage != null)
				{
					int current = 0;
					if (Images.Count > 0)
						current = Images[Images.Count - 1].Index;
					using (ChangeImageEventArg arg = new ChangeImageEventArg(current))
					{
						ChangeImage(this, arg);
						if (!string.IsNullOrEmpty(arg.Filename))
						{
							SetImage(arg.CurrentImage, arg.Filename);
							if (iPlaying >= 0)
								iPlaying = 20 * 8;
						}
					}
				}
			}

			/// <summary>
			/// Leaves full screen first, so the helper form is closed and the parent's border and
			/// window state come back. Then it detaches from ParentForm, restores its padding and
			/// shows every remaining control on it before disposing this control.
			/// </summary>
			public void CloseViewer()
			{
				if (FullScreen)
					FullScreen = false;
				if (ParentForm.ActiveControl == this)
					ParentForm.ActiveControl = null;
				ParentForm.Controls.Remove(this);
				ParentForm.Padding = ParentPadding;
				foreach (System.Windows.Forms.Control c in ParentForm.Controls)
					c.Show();
				this.Dispose();
				GC.Collect();
			}

			/// <summary>
			/// Treating every key as input keeps arrows and similar keys from moving focus, so
			/// OnKeyDown receives them.
			/// </summary>
			protected override bool IsInputKey(Keys keyData)
			{
				return true;
			}

			protected override void OnKeyDown(KeyEventArgs e)
			{
				// Ctrl+C copies the shown picture: the in-memory bitmap when there is one,
				// otherwise the file decoded again from disk.
				if ((e.KeyCode == Keys.C) && e.Control)
				{
					if (Images.Count > 0)
					{
						this.UseWaitCursor = true;
						// The newest entry, added last, is the one shown.
						if (Images[Images.Count - 1].Img != null)
							Clipboard.SetImage(Images[Images.Count - 1].Img);
						else if (!string.IsNullOrEmpty(Images[Images.Count - 1].FileName))
						{
							using (System.Drawing.Image img = System.Drawing.Image.FromFile(Images[Images.Count - 1].FileName))
							{
								Clipboard.SetImage(img);
							}
						}
						this.UseWaitCursor = false;
					}
					e.Handled = true;
					return;
				}
				if ((e.KeyCode == Keys.Return) && e.Alt)
				{
					FullScreen = !FullScreen;
					e.Handled = true;
					return;
				}
				if ((e.KeyCode == Keys.Left) || (e.KeyCode == Keys.MediaPreviousTrack) || (e.KeyCode == Keys.BrowserBack))
				{
					ControlsTimers = 20 * 8;
					if (ControlsStatus == 0)
					{
						ControlsTransparency = 1f;
						ControlsStatus = 1;
					}
					PreviousImage();
					e.Handled = true;
					return;
				}
				if ((e.KeyCode == Keys.Right) || (e.KeyCode == Keys.MediaNextTrack))
				{
					ControlsTimers = 20 * 8;
					if (ControlsStatus == 0)
					{
						ControlsTransparency = 1f;
						ControlsStatus = 1;
					}
					NextImage();
					e.Handled = true;
					return;
				}
				// Works like the on-screen play button, waiting 80 ticks for the first change;
				// unlike the other branches, it leaves e.Handled unset.
				if (e.KeyCode == Keys.MediaPlayPause)
				{
					if (iPlaying < 0)
						iPlaying = 20 * 4;
					else iPlaying = -1;
					Invalidate(new System.Drawing.Rectangle((int)rcPlay.Left, (int)rcPlay.Top, (int)rcPlay.Width, (int)rcPlay.Height));
					return;
				}
				// Escape is normally taken by ProcessCmdKey first; Backspace and the media stop
				// key close the viewer from here.
				if ((e.KeyCode == Keys.Escape) || (e.KeyCode == Keys.Back) || (e.KeyCode == Keys.MediaStop))
				{
					CloseViewer();
					e.Handled = true;
					return;
				}
				base.OnKeyDown(e);
			}

			/// <summary>
			/// Full screen uses a second, borderless form that covers the primary screen from
			/// (-1,-1). It is made the owner of ParentForm so the parent stays above it, while
			/// ParentForm itself becomes borderless and maximised.
			/// </summary>
			public bool FullScreen
			{
				get
				{
					return bFullScreen;
				}
				set
				{
					// Nothing happens while ShowFullScreen is false, and setting the current value
					// again does nothing either.
					if (!ShowFullScreen)
						return;
					if (bFullScreen != value)
					{
						// bFullScreen changes before the helper form is closed, so f_FormClosing
						// then sees false and does not re-enter this setter.
						bFullScreen = value;
						if (bFullScreen)
						{
							// The border style and window state are saved here and restored
							// when leaving full screen.
							previousBorderStyle = ParentForm.FormBorderStyle;
							previousWindowState = ParentForm.WindowState;
							ParentForm.WindowState = FormWindowState.Maximized;
							Form f = new Form();
							f.ShowInTaskbar = false;
							f.ShowIcon = false;
							f.FormBorderStyle = FormBorderStyle.None;
							f.FormClosing += f_FormClosing;
							ParentForm.Owner = f;
							ParentForm.FormBorderStyle = FormBorderStyle.None;
							f.Left = -1;
							f.Top = -1;
							f.Width = Screen.PrimaryScreen.Bounds.Width;
							f.Height = Screen.PrimaryScreen.Bounds.Height;
							f.Show();
							this.Focus();
						}
						else
						{
							// The owner is detached before closing, because closing an owner form
							// also closes the forms it owns.
							Form owner = ParentForm.Owner;
							ParentForm.Owner = null;
							owner.Close();
							ParentForm.FormBorderStyle = previousBorderStyle;
							ParentForm.WindowState = previousWindowState;
							this.Focus();
						}
					}
				}
			}

			void f_FormClosing(object sender, FormClosingEventArgs e)
			{
				// When the helper form is closed some other way while in full screen, the viewer
				// leaves full screen through the normal path.
				if (FullScreen)
					FullScreen = false;
			}

			/// <summary>
			/// Lays out every hit rectangle from the current size and resizes the render target.
			/// Example for an 800×600 control: prev, play and next sit at x 640, 670 and 700, y
			/// 546, each 23 pixels square; the title-bar buttons sit at x 732, 752 and 772, y 17.
			/// The title-bar rectangles take their size from the loaded bitmaps.
			/// </summary>
			protected override void OnResize(EventArgs e)
			{
				rcPrev = new RectangleF(Width - 160, Height - 54, 23, 23);
				rcPlay = new RectangleF(Width - 130, Height - 54, 23, 23);
				rcNext = new RectangleF(Width - 100, Height - 54, 23, 23);
				rcFull = new RectangleF(Width - 66, Height - 48, 13, 10);
				rcClose = new RectangleF(Width - 42, Height - 48, 11, 11);
				rcSysClose = new RectangleF(Width - 28, 17, SysClose.Size.Width, SysClose.Size.Height);
				rcSysMax = new RectangleF(Width - 48, 17, SysIco.Size.Width, SysIco.Size.Height);
				rcSysMin = new RectangleF(Width - 68, 17, SysMax.Size.Width, SysMax.Size.Height);
				RenderTarget2D.Resize(new Size2(this.Size.Width, this.Size.Height));
				base.OnResize(e);
			}

			/// <summary>
			/// Splits a packed point: the low 16 bits are x and the next 16 are y, each cast to
			/// short so points left of or above the primary monitor stay negative. Example:
			/// 0xFFFF0010 gives x 16 and y -1.
			/// </summary>
			private System.Drawing.Point PointFromLParam(IntPtr lParam)
			{
				int x = (short)(lParam.ToInt64() & 0xFFFF);
				int y = (short)((lParam.ToInt64() >> 16) & 0xFFFF);
				return new System.Drawing.Point(x, y);
			}

			protected override void WndProc(ref Message m)
			{
				// WM_NCHITTEST: let the parent handle borders and the caption area
				if (m.Msg == 0x84)
				{
					System.Drawing.Point pt = this.PointToClient(PointFromLParam(m.LParam));
					// Returning -1 makes the hit test fall through to the window underneath for
					// points within RESIZE_VAL pixels of any edge.
					if ((pt.X < RESIZE_VAL) || (pt.X > Width - RESIZE_VAL))
					{
						m.Result = (IntPtr)(-1);
						return;
					}
					if ((pt.Y < RESIZE_VAL) || (pt.Y > Height - RESIZE_VAL))
					{
						m.Result = (IntPtr)(-1);
						return;
					}
					// The top 80 pixels fall through as well, except over the back arrow and the
					// three title-bar buttons, which must stay clickable.
					if ((pt.Y < 80) && !rcBigArrow.Contains(pt.X, pt.Y) && !rcSysClose.Contains(pt.X, pt.Y) && !rcSysMax.Contains(pt.X, pt.Y) && !rcSysMin.Contains(pt.X, pt.Y))
					{
						m.Result = (IntPtr)(-1);
						return;
					}
				}
				base.WndProc(ref m);
			}

			/// <summary>
			/// Releases the factories, the render target, every chrome bitmap, the timer and the
			/// textures still in Images. It runs on the UI thread, so no timer tick can interleave
			/// with it.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					if (components != null)
						components.Dispose();
					if (parentForm != null)
						parentForm = null;
					if (Factory2D != null)
					{
						Factory2D.Dispose();
						Factory2D = null;
					}
					if (FactoryDWrite != null)
					{
						FactoryDWrite.Dispose();
						FactoryDWrite = null;
					}
					if (RenderTarget2D != null)
					{
						RenderTarget2D.Dispose();
						RenderTarget2D = null;
					}
					if (Texture != null)
					{
						Texture.Dispose();
						Texture = null;
					}
					if (GradientTexture != null)
					{
						GradientTexture.Dispose();
						GradientTexture = null;
					}
					if (BigArrow != null)
					{
						BigArrow.Dispose();
						BigArrow = null;
					}
					if (BigArrowHover != null)
					{
						BigArrowHover.Dispose();
						BigArrowHover = null;
					}
					if (BigArrowOnly != null)
					{
						BigArrowOnly.Dispose();
						BigArrowOnly = null;
					}
					if (ControlCircle != null)
					{
						ControlCircle.Dispose();
						ControlCircle = null;
					}
					if (ArrowLeft != null)
					{
						ArrowLeft.Dispose();
						ArrowLeft = null;
					}
					if (ArrowRight != null)
					{
						ArrowRight.Dispose();
						ArrowRight = null;
					}
					if (Play != null)
					{
						Play.Dispose();
						Play = null;
					}
					if (Pause != null)
					{
						Pause.Dispose();
						Pause = null;
					}
					if (FullScreenButton != null)
					{
						FullScreenButton.Dispose();
						FullScreenButton = null;
					}
					if (FullScreenHover != null)
					{
						FullScreenHover.Dispose();
						FullScreenHover = null;
					}
					if (CloseButton != null)
					{
						CloseButton.Dispose();
						CloseButton = null;
					}
					if (CloseButtonHover != null)
					{
						CloseButtonHover.Dispose();
						CloseButtonHover = null;
					}
					if (SysCloseH != null)
					{
						SysCloseH.Dispose();
						SysCloseH = null;
					}
					if (SysClose != null)
					{
						SysClose.Dispose();
						SysClose = null;
					}
					if (SysIcoH != null)
					{
						SysIcoH.Dispose();
						SysIcoH = null;
					}
					if (SysIco != null)
					{
						SysIco.Dispose();
						SysIco = null;
					}
					if (SysMaxH != null)
					{
						SysMaxH.Dispose();
						SysMaxH = null;
					}
					if (SysMax != null)
					{
						SysMax.Dispose();
						SysMax = null;
					}
					if (SysMinH != null)
					{
						SysMinH.Dispose();
						SysMinH = null;
					}
					if (SysMin != null)
					{
						SysMin.Dispose();
						SysMin = null;
					}
					if (WTimer != null)
					{
						WTimer.Dispose();
						WTimer = null;
					}
					if (Images != null)
					{
						for (int i = 0; i < Images.Count; i++)
						{
							// Only the textures are released here; the entries are then dropped
							// from the list.
							if (Images[i].Texture != null)
								Images[i].Texture.Dispose();
						}
						Images.Clear();
					}
				}
				base.Dispose(disposing);
			}

			private void InitializeComponent()
			{
				components = new System.ComponentModel.Container();
			}

			/// <summary>
			/// One picture in the viewer's list. It holds its source (a file name or an in-memory
			/// bitmap), the index the ChangeImage handler gave it, its Direct2D texture once
			/// loaded, and its fade state and opacity Trans, which start as Show and 0.
			/// </summary>
			class InternalImage : IDisposable
			{
				public ZuneImageViewer Owner;
				public string FileName;
				public int Index;
				public System.Drawing.Bitmap Img;
				public float Trans;
                public Bitmap Texture;
				public int Status;
				/// <summary>
				/// Show is fading in, Display is fully shown and steady, and Fade is fading out
				/// towards removal.
				/// </summary>
				public enum ViewStatus
				{
					Fade = 0,
					Display = 1,
					Show = 2
				};
				public ViewStatus ImageStatus = ViewStatus.Show;
				public void Dispose()
				{
					Dispose(true);
					GC.SuppressFinalize(this);
				}
				/// <summary>
				/// Disposes the texture and Img, so an in-memory bitmap given to the second
				/// constructor is disposed along with this entry.
				/// </summary>
				protected virtual void Dispose(bool disposing)
				{
					if (disposing)
					{
							if (Texture != null)
							{
								Texture.Dispose();
								Texture = null;
							}
						if (Img != null)
							Img.Dispose();
					}
					Owner = null;
					Img = null;
				}
				public InternalImage(ZuneImageViewer owner, string fileName, int index)
				{
					this.FileName = fileName;
					this.Index = index;
					this.Owner = owner;
				}

				/// <summary>
				/// Applies the EXIF Orientation tag in place using its standard values: 2 mirrors
				/// left-right, 3 turns 180 degrees, 4 mirrors top-bottom, 6 turns 90 degrees
				/// clockwise and 8 turns 270. Other values, a missing tag and any failure, a null
				/// image included, leave the picture as it is.
				/// </summary>
				void FixOrientation(System.Drawing.Bitmap img)
				{
                    try
                    {
                        EXIFextractor Exif;
                        Exif = new EXIFextractor(ref img, "");
                        if (Exif.Count > 0)
                        {
                            foreach (Pair onePropertyPair in Exif)
                            {
                                // Stops at the first Orientation property found.
                                if (onePropertyPair.First.ToString() == "Orientation")
                                    switch (Convert.ToInt32(onePropertyPair.Second))
                                    {
                                        case 2:
                                            img.RotateFlip(RotateFlipType.RotateNoneFlipX);
                                            return;
                                        case 3:
                                            img.RotateFlip(RotateFlipType.Rotate180FlipNone);
                                            return;
                                        case 4:
                                            img.RotateFlip(RotateFlipType.Rotate180FlipX);
                                            return;
                                        case 6:
                                            img.RotateFlip(RotateFlipType.Rotate90FlipNone);
                                            return;
                                        case 8:
                                            img.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                            return;
                                        default:
                                            return;
                                    }
                            }
                        }
                    }
                    catch
                    {
                    }
				}
                /// <summary>
                /// Converted RGBA pixels handed from the worker thread to the UI thread; the
                /// receiver owns tempStream and must close it.
                /// </summary>
                public class ImageLoadEventArg
                {
                    public DataStream tempStream;
                    public Size2 size;
                    public int stride;
                    public BitmapProperties bitmapProperties = new BitmapProperties(new PixelFormat(Format.R8G8B8A8_UNorm, AlphaMode.Premultiplied));
                }
                public delegate void ImageLoadEvent(InternalImage sender, ImageLoadEventArg arg);
                public event ImageLoadEvent LoadImage;
                /// <summary>
                /// Decodes and converts on a new thread, then raises LoadImage from that thread
                /// with the pixel stream; the handler has to move to the UI thread itself. The
                /// thread is a foreground thread, so a running load keeps the process alive until
                /// it ends. Any failure is swallowed and no event is raised.
                /// </summary>
                public void LoadImageAsync()
                {
                    new Thread(() =>
                    {
                        try
                        {
                            System.Drawing.Bitmap bitmap = null;
                            DataStream tempStream = null;
                            Size2 size = new Size2();
                            BitmapProperties bitmapProperties = new BitmapProperties(new PixelFormat(Format.R8G8B8A8_UNorm, AlphaMode.Premultiplied));
                            int stride = 0;

                            // An in-memory picture is copied, so the rotation below leaves Img
                            // itself unchanged.
                            bitmap = Img != null ? new System.Drawing.Bitmap(Img) : Extensions.LoadFromFileExt((System.Drawing.Bitmap)null, FileName);

                            // Runs before the size is read, so a picture turned by 90 degrees gets
                            // its swapped width and height.
                            FixOrientation(bitmap);

                            if (bitmap != null)
                            {
                                try
                                {
                                    System.Drawing.Rectangle sourceArea = new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height);
                                    bitmapProperties = new BitmapProperties(new PixelFormat(Format.R8G8B8A8_UNorm, AlphaMode.Premultiplied));
                                    size = new Size2(bitmap.Width, bitmap.Height);
                                    stride = bitmap.Width * 4;
                                    tempStream = new DataStream(bitmap.Height * stride, true, true);
                                    try
                                    {
                                        var bitmapData = bitmap.LockBits(sourceArea, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                                        {
                                            // Same B, G, R, A to R, G, B, A swap as
                                            // LoadFromBitmap.
                                            byte[] tmpBytes = new byte[bitmap.Height * stride];
                                            System.Runtime.InteropServices.Marshal.Copy(bitmapData.Scan0, tmpBytes, 0, tmpBytes.Length);
                                            const int bytesPerPixel = 4;
                                            int bmpw = bitmap.Width;
                                            Parallel.For(0, bitmap.Height,
                                                (y) =>
                                                {
                                                    for (var x = 0; x < bmpw; ++x)
                                                    {
                                                        var offset = y * stride + (x * bytesPerPixel);
                                                        var t = tmpBytes[offset];
                                                        tmpBytes[offset] = tmpBytes[offset + 2];
                                                        tmpBytes[offset + 2] = t;
                                                    }
                                                });
                                            tempStream.WriteRange(tmpBytes, 0, bitmap.Height * stride);
                                        }
                                        bitmap.UnlockBits(bitmapData); 
                                        // The pixels are in the stream now, so the decoded picture
                                        // and its file are let go.
                                        bitmap.Dispose();
                                        tempStream.Position = 0;
                                        ImageLoadEventArg arg = new ImageLoadEventArg();
                                        arg.stride = stride;
                                        arg.size = size;
                                        arg.bitmapProperties = bitmapProperties;
                                        arg.tempStream = tempStream;
                                        // Throws when nothing is subscribed, and the handler's own
                                        // exceptions land here too; either way the catch below
                                        // releases the stream.
                                        this.LoadImage.Invoke(this, arg);
                                    }
                                    catch
                                    {
                                        // Reached when locking, copying or the handler fails;
                                        // nothing else would release the stream, so it is released
                                        // here.
                                        tempStream.Close();
                                        tempStream.Dispose();
                                        tempStream = null;
                                    }
                                }
                                catch
                                {
                                    bitmap.Dispose();
                                }
                            }
                        }
                        catch
                        {
                        }
                    }).Start();

                }
				/// <summary>
				/// A picture already in memory is uploaded like a loaded file, from a copy, and
				/// joins the owner's Images when that is done.
				/// </summary>
				public InternalImage(ZuneImageViewer owner, System.Drawing.Bitmap img, int index)
				{
					this.Owner = owner;
					this.Img = img;
					this.Index = index;
					// Subscribing before the start gives the worker's LoadImage call a receiver.
					LoadImage += owner.ii_LoadImage;
					LoadImageAsync();
				}
			}
		}
	}
}
