/*
 * Lets a control fade or slide into view. Setting FadingFormAnimation to a new value starts a 50
 * ms timer that shrinks it to two-thirds each tick and invalidates the owner, until it falls to 0.
 * The owner's paint code either calls OnPaint, which lays the owner's BackColor over the dirty
 * area with that value as alpha, or calls ScrollingPaint, which replaces normal painting with a
 * shifted snapshot. Starting from 255, the value runs 170, 113, 75, 50, 33, 22, 14, 9, 6, 4, 2, 1
 * and is then set to 0, about twelve ticks.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZuneFramework.Forms
{
    public class ZuneFadingInEffect : IDisposable
    {
        public void Dispose()
        {
            if (internalAnimationTimer != null)
            {
                internalAnimationTimer.Dispose();
                internalAnimationTimer = null;
            }

            if (Owner != null)
                Owner = null;
        }

        /// <summary>
        /// Holds the value computed on the previous tick, so the owner is invalidated only when
        /// that value changes.
        /// </summary>
        private int iLastX = -1;
        public ZuneFadingInEffect(Control owner, int startFading = 0)
        {
            Owner = owner;
            FadingFormAnimation = startFading;
        }

        public int FadingFormAnimation 
        {
            get
            {
                return fadingFormAnimation;
            }
            // The timer is created on the first real change and re-enabled on every later one. A
            // starting value of 0 is no change, so it leaves the timer uncreated.
            set
            {
                if (fadingFormAnimation != value)
                {
                    fadingFormAnimation = value;
                    if (internalAnimationTimer == null)
                    {
                        internalAnimationTimer = new Timer();

                        internalAnimationTimer.Interval = 50;
                        internalAnimationTimer.Tick += (sender, e) =>
                            {
                                int animation = fadingFormAnimation * 2 / 3;

                                fadingFormAnimation = animation;
                                if (Math.Abs(fadingFormAnimation) <= 1)
                                {
                                    fadingFormAnimation = 0;
                                    internalAnimationTimer.Enabled = false;
                                }

                                if (animation != iLastX)
                                    Owner.Invalidate();

                                iLastX = animation;
                            };
                    }

                    internalAnimationTimer.Enabled = true;
                }
            }
        }

        public void OnPaint(PaintEventArgs pe)
        {
            if (FadingFormAnimation != 0)
            {
                // Color.FromArgb accepts only alpha values from 0 to 255, so the animation value
                // must stay in that range.
                using (SolidBrush br = new SolidBrush(Color.FromArgb(FadingFormAnimation, Owner.BackColor)))
                    pe.Graphics.FillRectangle(br, pe.ClipRectangle);
            }
        }

        private Timer internalAnimationTimer;
        private int fadingFormAnimation;
        private Control Owner;
        private Bitmap tmpBitmap;
        private bool bInForcedPainting;
        public bool ScrollingPaint(PaintEventArgs pe)
        {
            // DrawToBitmap repaints the owner, which calls back into this method. Returning false
            // during that capture lets the owner paint normally into the snapshot.
            if (bInForcedPainting)
                return false;
            
            if (FadingFormAnimation != 0)
            {
                if (tmpBitmap == null)
                {
                    bInForcedPainting = true;
                    tmpBitmap = new Bitmap(Owner.ClientRectangle.Width, Owner.ClientRectangle.Height);
                    Owner.DrawToBitmap(tmpBitmap, Owner.ClientRectangle);
                    bInForcedPainting = false;
                }

                // The snapshot is taken once per animation and shifted right by a twelfth of the
                // value. For example, 255 gives 21 pixels, and the shift reaches 0 as the value
                // decays.
                pe.Graphics.DrawImageUnscaled(tmpBitmap, FadingFormAnimation / 12, 0);
                return true;
            }

            // Once the value reaches 0 the snapshot is released, so the next animation captures
            // fresh content.
            if (tmpBitmap != null)
            {
                tmpBitmap.Dispose(); tmpBitmap = null;
            }
            return false;
        }
    }

}
