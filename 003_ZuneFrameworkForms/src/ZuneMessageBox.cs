/*
 * Builds and shows a modal message dialog on a ZuneForm, in the manner of MessageBox.Show. The
 * message is measured to size the window, a label holds the text, and a row of buttons matching
 * the MessageBoxButtons value is right-aligned below it. Each button's DialogResult closes the
 * dialog and becomes the return value. AcceptButton and CancelButton are assigned so that Enter
 * and Esc each select a button.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace ZuneFramework.Forms
{
    /// <summary>
    /// Exposes only static Show methods, which hide the inherited Show with new and build a plain
    /// ZuneForm, not an instance of this class.
    /// </summary>
    public class ZuneMessageBox : ZuneForm
    {
        public static new DialogResult Show(string message, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK, MarkerKinds kind = MarkerKinds.MessageBox)
        {
            // A null parent makes ShowDialog use the active window as owner.
            return Show(null, message, caption, buttons, kind);
        }

        public static new DialogResult Show(IWin32Window parent, string message, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK, MarkerKinds kind = MarkerKinds.MessageBox)
        {
            var result = System.Windows.Forms.DialogResult.None;

            // A new font is made per call for the label, and let go once the dialog closes.
            var font = new System.Drawing.Font("Segoe UI Semilight", 9.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));

            // Wraps the message at 525 px with unlimited height; heights below 80 are raised to
            // 80.
            var size = TextRenderer.MeasureText(message, font, new Size(525, int.MaxValue));
            if (size.Height < 80) size.Height = 80;

            // A message measuring 300×40 gives a label height of 80, a form 230 tall, and a width
            // of 363, which is raised to 480.
            var formHeight = size.Height + 150;
            var formWidth = size.Width + 63;
            if (formWidth < 480) formWidth = 480;

            // The top and bottom bar marker kinds get 7 extra pixels of height.
            if ((kind == MarkerKinds.BottomBar) || (kind == MarkerKinds.TopBar)) formHeight += 7;
            // The label takes tab index 10 without a tab stop, and the buttons get increasing
            // indexes in the order they are added.
            var ti = 10;
            using (var dialog = new ZuneForm())
            {

                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.Size = new Size(formWidth, formHeight);
                dialog.MarkerKind = kind;
                dialog.TitleKind = TitleKinds.MessageBox;
                dialog.Text = caption;
                dialog.SizeGripStyle = SizeGripStyle.Hide;

                dialog.MaximizeBox = false;
                dialog.MinimizeBox = false;
                dialog.ShowIcon = false;
                dialog.ShowInTaskbar = false;

                var lb = new Label
                {
                    Font = font,
                    Text = message,
                    BackColor = Color.Transparent,
                    Location = new System.Drawing.Point(30, 90),
                    Size = size,
                };
                lb.TabIndex = ti++; lb.TabStop = false;
                dialog.Controls.Add(lb);

                // Holds the buttons in left-to-right order; later blocks overwrite AcceptButton
                // and CancelButton set by earlier ones.
                var bts = new List<Control>();
                if ((buttons == MessageBoxButtons.OK) || (buttons == MessageBoxButtons.OKCancel))
                {
                    var btnOK = new ZuneButton { Caption = ZuneFramework.Properties.Resources.msgOK, Size = new Size(75, 23), DialogResult = DialogResult.OK };
                    dialog.AcceptButton = btnOK;
                    btnOK.TabStop = true;
                    btnOK.TabIndex = ti++;
                    // With OK alone, Esc also returns OK; with OKCancel, the Cancel block below
                    // takes over Esc.
                    if (buttons == MessageBoxButtons.OK) dialog.CancelButton = btnOK;
                    bts.Add(btnOK);
                }

                if ((buttons == MessageBoxButtons.YesNo) || (buttons == MessageBoxButtons.YesNoCancel))
                {
                    var btnYes = new ZuneButton { Caption = ZuneFramework.Properties.Resources.msgYes, Size = new Size(75, 23), DialogResult = DialogResult.Yes };
                    // In YesNoCancel, Yes stays the Enter button, and Cancel is set as the Esc
                    // button further down.
                    dialog.AcceptButton = btnYes;
                    btnYes.TabStop = true;
                    btnYes.TabIndex = ti++;
                    bts.Add(btnYes);
                }

                if (buttons == MessageBoxButtons.AbortRetryIgnore)
                {
                    var btnAbort = new ZuneButton { Caption = ZuneFramework.Properties.Resources.msgInterrupt, Size = new Size(75, 23), DialogResult = DialogResult.Abort };
                    // Enter goes to Retry, set next; Esc maps to Abort.
                    dialog.CancelButton = btnAbort;
                    btnAbort.TabStop = true;
                    btnAbort.TabIndex = ti++;
                    bts.Add(btnAbort);
                }

                if ((buttons == MessageBoxButtons.RetryCancel) || (buttons == MessageBoxButtons.AbortRetryIgnore))
                {
                    var btnRetry = new ZuneButton { Caption = ZuneFramework.Properties.Resources.msgRetry, Size = new Size(75, 23), DialogResult = DialogResult.Retry };
                    dialog.AcceptButton = btnRetry;
                    btnRetry.TabStop = true;
                    btnRetry.TabIndex = ti++;
                    bts.Add(btnRetry);
                }

                if (buttons == MessageBoxButtons.YesNoCancel)
                {
                    var btnNo = new ZuneButton { Caption = ZuneFramework.Properties.Resources.msgNo, Size = new Size(75, 23), DialogResult = DialogResult.No };
                    btnNo.TabStop = true;
                    btnNo.TabIndex = ti++;
                    bts.Add(btnNo);
                }

                if (buttons == MessageBoxButtons.YesNo)
                {
                    var btnNo = new ZuneButton { Caption = ZuneFramework.Properties.Resources.msgNo, Size = new Size(75, 23), DialogResult = DialogResult.No };
                    // In YesNo, Esc returns No.
                    dialog.CancelButton = btnNo;
                    btnNo.TabStop = true;
                    btnNo.TabIndex = ti++;
                    bts.Add(btnNo);
                }

                if ((buttons == MessageBoxButtons.YesNoCancel) || (buttons == MessageBoxButtons.OKCancel) || (buttons == MessageBoxButtons.RetryCancel))
                {
                    var btnCancel = new ZuneButton { Caption = ZuneFramework.Properties.Resources.msgCancel, Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
                    // Overrides any earlier Esc button for OKCancel, YesNoCancel and RetryCancel.
                    dialog.CancelButton = btnCancel;
                    btnCancel.TabStop = true;
                    btnCancel.TabIndex = ti++;
                    bts.Add(btnCancel);
                }

                if (buttons == MessageBoxButtons.AbortRetryIgnore)
                {
                    var btnIgnore = new ZuneButton { Caption = ZuneFramework.Properties.Resources.msgIgnore, Size = new Size(75, 23), DialogResult = DialogResult.Ignore };
                    btnIgnore.TabStop = true;
                    btnIgnore.TabIndex = ti++;
                    bts.Add(btnIgnore);
                }

                // Buttons are 75 px wide on an 80 px pitch. With a 480 px form and two buttons,
                // they sit at x 287 and 367, and the last ends at 442.
                var bx = formWidth - 33 - bts.Count * 80;
                // Places the row 10 px below the label, which starts at y 90.
                var by = size.Height + 100;
                foreach (var b in bts)
                {
                    b.Location = new Point(bx, by);
                    bx += 80;
                    dialog.Controls.Add(b);
                }
                // Blocks until a button or the close box ends the dialog; closing through the
                // title bar returns Cancel. Leaving the using block disposes the form and its
                // controls.
                result = dialog.ShowDialog(parent);
            }
            font.Dispose();
            return result;
        }
    }
}
