// Stand-in for Microsoft.WindowsAPICodePack.Dialogs: the common file dialogs, shown through
// Windows Forms' own open and save dialogs. Called members only.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    public class CommonFileDialogFilter
    {
        public string DisplayName { get; private set; }
        public string ExtensionList { get; private set; }

        public CommonFileDialogFilter(string displayName, string extensionList)
        {
            DisplayName = displayName;
            ExtensionList = extensionList;
        }

        internal string FilterText
        {
            get { return DisplayName + "|" + string.Join(";", ExtensionList.Split(',', ';').Select(e => "*." + e.Trim().TrimStart('*', '.'))); }
        }
    }

    public abstract class CommonFileDialog : IDisposable
    {
        private readonly FileDialog dialog;

        protected CommonFileDialog(FileDialog dialog)
        {
            this.dialog = dialog;
            Filters = new Collection<CommonFileDialogFilter>();
        }

        /// <summary>The shell keeps a dialog's last folder under this id; Windows Forms has no such store.</summary>
        public Guid CookieIdentifier { get; set; }
        public bool EnsureReadOnly { get; set; }
        public string Title { get; set; }
        public string DefaultExtension { get; set; }
        public Collection<CommonFileDialogFilter> Filters { get; private set; }

        public virtual string FileName
        {
            get { return dialog.FileName; }
        }

        public virtual CommonFileDialogResult ShowDialog()
        {
            dialog.Title = Title;
            dialog.DefaultExt = (DefaultExtension ?? "").TrimStart('.');
            dialog.Filter = string.Join("|", Filters.Select(f => f.FilterText));
            return dialog.ShowDialog() == DialogResult.OK ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
        }

        public void Dispose()
        {
            dialog.Dispose();
        }
    }

    /// <summary>With IsFolderPicker it asks for a folder, which FileName then gives.</summary>
    public class CommonOpenFileDialog : CommonFileDialog
    {
        private string folder;

        public CommonOpenFileDialog() : base(new OpenFileDialog())
        {
        }

        public bool IsFolderPicker { get; set; }

        public override string FileName
        {
            get { return IsFolderPicker ? folder : base.FileName; }
        }

        public override CommonFileDialogResult ShowDialog()
        {
            if (!IsFolderPicker) return base.ShowDialog();
            // Folder picking uses Windows Forms' tree-view browser with Title as its description,
            // while the Code Pack shows an Explorer-style picker.
            using (var picker = new FolderBrowserDialog { Description = Title })
            {
                if (picker.ShowDialog() != DialogResult.OK) return CommonFileDialogResult.Cancel;
                folder = picker.SelectedPath;
                return CommonFileDialogResult.Ok;
            }
        }
    }

    public class CommonSaveFileDialog : CommonFileDialog
    {
        public CommonSaveFileDialog() : base(new SaveFileDialog())
        {
        }
    }
}
