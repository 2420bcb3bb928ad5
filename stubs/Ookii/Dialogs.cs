// Stand-in for Ookii.Dialogs: the Vista-style open, save and folder dialogs, shown with Windows
// Forms' own dialogs. Called members only.
using System;
using System.Windows.Forms;

namespace Ookii.Dialogs
{
    public class VistaOpenFileDialog : IDisposable
    {
        protected readonly FileDialog dialog;

        public VistaOpenFileDialog() : this(new OpenFileDialog()) { }
        protected VistaOpenFileDialog(FileDialog dialog) { this.dialog = dialog; }

        public string Title { get { return dialog.Title; } set { dialog.Title = value; } }
        public string DefaultExt { get { return dialog.DefaultExt; } set { dialog.DefaultExt = (value ?? "").TrimStart('.'); } }
        /// <summary>Empty pairs, as in "ZIP|*.zip||", are dropped.</summary>
        public string Filter { get { return dialog.Filter; } set { dialog.Filter = (value ?? "").TrimEnd('|'); } }
        public string FileName { get { return dialog.FileName; } set { dialog.FileName = value; } }
        public DialogResult ShowDialog() { return dialog.ShowDialog(); }
        public void Dispose() { dialog.Dispose(); }
    }

    public class VistaSaveFileDialog : VistaOpenFileDialog
    {
        public VistaSaveFileDialog() : base(new SaveFileDialog()) { }
    }

    public class VistaFolderBrowserDialog : IDisposable
    {
        /// <summary>
        /// Windows Forms' tree-view folder browser appears here, not the Explorer-style folder
        /// picker that Ookii shows on Vista and later.
        /// </summary>
        private readonly FolderBrowserDialog dialog = new FolderBrowserDialog();

        public string Description { get { return dialog.Description; } set { dialog.Description = value; } }
        public string SelectedPath { get { return dialog.SelectedPath; } set { dialog.SelectedPath = value; } }
        public DialogResult ShowDialog() { return dialog.ShowDialog(); }
        public void Dispose() { dialog.Dispose(); }
    }
}
