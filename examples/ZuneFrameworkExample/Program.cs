using System;
using System.Drawing;
using System.Windows.Forms;
using ZuneFramework.Forms;

namespace ZuneFrameworkExample
{
    // Opens a ZuneForm that hosts the library's controls, so they can be seen and used.
    static class Program
    {
        [STAThread]
        static void Main()
        {
            var form = new ZuneForm { Text = "ZuneFramework", Size = new Size(800, 560), StartPosition = FormStartPosition.CenterScreen };
            var button = new ZuneButton { Caption = "MESSAGGIO", Location = new Point(40, 120), Size = new Size(100, 23) };
            button.Click += (s, e) => ZuneMessageBox.Show(form, "Un messaggio di prova.", "ZuneMessageBox", MessageBoxButtons.YesNoCancel);
            form.Controls.Add(button);
            Application.Run(form);
        }
    }
}
