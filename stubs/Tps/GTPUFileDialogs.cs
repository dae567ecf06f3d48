// Stand-in for the pendant UI toolkit of the host: the file dialogs. They list a folder of the
// controller's file system (through the controller stand-in's FileSystem): its sub-folders and the
// files that the selected filter matches. A tap on a folder opens it, a tap on a file puts its name
// in the name box; OK is the ActionItem. FileName gives the controller path behind the volume
// prefix "HOME:" (paths on "/USB..." have none).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    public abstract class GTPUFileDialog : GTPUMasterDialog
    {
        private const string Volume = "HOME:";

        private readonly System.Windows.Forms.Label _folderLabel;
        private readonly ListView _list;
        private readonly System.Windows.Forms.TextBox _nameBox;
        private readonly ComboBox _filterBox;
        private readonly List<string> _patterns = new List<string>();
        private string _filter = "";
        private string _folder;
        private int _filterIndex = 1;

        protected GTPUFileDialog()
        {
            AddExtension = true;
            DefaultExt = "";

            _folderLabel = new System.Windows.Forms.Label();
            _folderLabel.Bounds = new Rectangle(8, 4, 624, 24);
            _folderLabel.Font = TpsFont.Font10b;
            _folderLabel.Parent = MainPanel;

            _list = new ListView();
            _list.Bounds = new Rectangle(8, 30, 624, 214);
            _list.View = View.Details;
            _list.Font = TpsFont.Font10;
            _list.Columns.Add("", 600, HorizontalAlignment.Left);
            _list.HeaderStyle = ColumnHeaderStyle.None;
            _list.ItemActivate += List_ItemActivate;
            _list.Parent = MainPanel;

            System.Windows.Forms.Label nameLabel = new System.Windows.Forms.Label();
            nameLabel.Bounds = new Rectangle(8, 254, 100, 26);
            nameLabel.Text = "Name:";
            nameLabel.Parent = MainPanel;

            _nameBox = new System.Windows.Forms.TextBox();
            _nameBox.Bounds = new Rectangle(110, 252, 522, 26);
            _nameBox.Font = TpsFont.Font11;
            _nameBox.Parent = MainPanel;

            System.Windows.Forms.Label filterLabel = new System.Windows.Forms.Label();
            filterLabel.Bounds = new Rectangle(8, 290, 100, 26);
            filterLabel.Text = "Type:";
            filterLabel.Parent = MainPanel;

            _filterBox = new ComboBox();
            _filterBox.Bounds = new Rectangle(110, 288, 522, 26);
            _filterBox.SelectedIndexChanged += FilterBox_SelectedIndexChanged;
            _filterBox.Parent = MainPanel;

            ActionItemEnabled = true;
            CancelItemEnabled = true;
        }

        /// <summary>Pairs of description and pattern(s) ("Text files|*.txt|All files|*.*"); patterns split by ';'.</summary>
        public string Filter
        {
            get { return _filter; }
            set
            {
                _filter = value ?? "";
                string[] parts = _filter.Split('|');
                _patterns.Clear();
                _filterBox.Items.Clear();
                for (int i = 0; i + 1 < parts.Length; i += 2)
                {
                    _filterBox.Items.Add(parts[i]);
                    _patterns.Add(parts[i + 1]);
                }
                FilterIndex = 1;
            }
        }

        /// <summary>The selected filter, 1 for the first pair of Filter.</summary>
        public int FilterIndex
        {
            get { return _filterIndex; }
            set
            {
                _filterIndex = Math.Max(1, Math.Min(value, Math.Max(1, _patterns.Count)));
                if (_filterIndex <= _filterBox.Items.Count && _filterBox.SelectedIndex != _filterIndex - 1)
                {
                    _filterBox.SelectedIndex = _filterIndex - 1;
                }
            }
        }

        /// <summary>Extension added to a name without one when no filter gives one ("*.syl" or ".syl").</summary>
        public string DefaultExt { get; set; }

        public bool AddExtension { get; set; }

        public string InitialDirectory
        {
            get { return Folder; }
            set
            {
                string folder = StripVolume(value);
                if (folder.Length > 0)
                {
                    _folder = folder;
                }
            }
        }

        /// <summary>The chosen path on the controller with the volume prefix, e.g. "HOME:/HOME/x.sid";
        /// setting a path sets the folder and the name, setting a bare name sets the name.</summary>
        public string FileName
        {
            get
            {
                if (_nameBox.Text.Length == 0)
                {
                    return "";
                }
                string path = Join(Folder, _nameBox.Text);
                return path.StartsWith("/USB") ? path : Volume + path;
            }
            set
            {
                string path = StripVolume(value);
                int last = path.LastIndexOf('/');
                if (last >= 0)
                {
                    _folder = last == 0 ? "/" : path.Substring(0, last);
                    path = path.Substring(last + 1);
                }
                _nameBox.Text = path;
                if (Parent != null)
                {
                    FillList();
                }
            }
        }

        private string Folder
        {
            get
            {
                if (_folder == null)
                {
                    using (Controller controller = new Controller())
                    using (FileSystem fileSystem = controller.FileSystem)
                    {
                        _folder = fileSystem.RemoteDirectory;
                    }
                }
                return _folder;
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent != null)
            {
                FillList();
                _nameBox.Focus();
            }
        }

        protected override void ActionItem_Click(object sender, EventArgs e)
        {
            if (CompleteName())
            {
                base.ActionItem_Click(sender, e);
            }
        }

        /// <summary>Tidies the typed name (adds the extension); false when there is no name to accept.</summary>
        protected bool CompleteName()
        {
            string name = _nameBox.Text.Trim();
            if (name.Length == 0)
            {
                return false;
            }
            if (AddExtension && Path.GetExtension(name).Length == 0)
            {
                name += ExtensionToAdd();
            }
            _nameBox.Text = name;
            return true;
        }

        /// <summary>True when the folder holds a file with the name in the name box.</summary>
        protected bool NamedFileExists()
        {
            foreach (ControllerFileSystemInfo info in Entries())
            {
                if (!(info is ControllerDirectoryInfo) && string.Equals(info.Name, _nameBox.Text, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        private string ExtensionToAdd()
        {
            if (_filterIndex <= _patterns.Count)
            {
                string pattern = _patterns[_filterIndex - 1].Split(';')[0].Trim();
                if (pattern.StartsWith("*.") && pattern.IndexOfAny(new[] { '*', '?' }, 2) < 0)
                {
                    return pattern.Substring(1);
                }
            }
            string ext = (DefaultExt ?? "").TrimStart('*');
            return ext.Length == 0 || ext.StartsWith(".") ? ext : "." + ext;
        }

        private ControllerFileSystemInfo[] Entries()
        {
            try
            {
                using (Controller controller = new Controller())
                using (FileSystem fileSystem = controller.FileSystem)
                {
                    return fileSystem.GetFilesAndDirectories(Folder);
                }
            }
            catch (Exception)
            {
                return new ControllerFileSystemInfo[0];
            }
        }

        private void FillList()
        {
            _folderLabel.Text = Folder;
            List<ControllerFileSystemInfo> entries = new List<ControllerFileSystemInfo>(Entries());
            entries.Sort(delegate (ControllerFileSystemInfo a, ControllerFileSystemInfo b)
            {
                int kind = (b is ControllerDirectoryInfo).CompareTo(a is ControllerDirectoryInfo);
                return kind != 0 ? kind : string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase);
            });

            _list.BeginUpdate();
            _list.Items.Clear();
            if (Folder != "/")
            {
                ListViewItem up = new ListViewItem("..");
                up.Tag = "..";
                _list.Items.Add(up);
            }
            foreach (ControllerFileSystemInfo info in entries)
            {
                if (info is ControllerDirectoryInfo)
                {
                    ListViewItem item = new ListViewItem(info.Name + "/");
                    item.Tag = info.Name;
                    _list.Items.Add(item);
                }
                else if (Matches(info.Name))
                {
                    _list.Items.Add(new ListViewItem(info.Name));
                }
            }
            _list.EndUpdate();
        }

        private bool Matches(string name)
        {
            if (_filterIndex > _patterns.Count)
            {
                return true;
            }
            foreach (string pattern in _patterns[_filterIndex - 1].Split(';'))
            {
                string p = pattern.Trim();
                if (p == "*" || p == "*.*" ||
                    Regex.IsMatch(name, "^" + Regex.Escape(p).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        private void List_ItemActivate(object sender, EventArgs e)
        {
            ListViewItem item = _list.SelectedItem;
            if (item == null)
            {
                return;
            }
            string folder = item.Tag as string;
            if (folder == null)
            {
                _nameBox.Text = item.Text;
                return;
            }
            if (folder == "..")
            {
                int last = Folder.TrimEnd('/').LastIndexOf('/');
                _folder = last <= 0 ? "/" : Folder.Substring(0, last);
            }
            else
            {
                _folder = Join(Folder, folder);
            }
            FillList();
        }

        private void FilterBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_filterBox.SelectedIndex >= 0)
            {
                _filterIndex = _filterBox.SelectedIndex + 1;
                if (Parent != null)
                {
                    FillList();
                }
            }
        }

        private static string Join(string folder, string name)
        {
            return name.StartsWith("/") ? name : folder.TrimEnd('/') + "/" + name;
        }

        private static string StripVolume(string path)
        {
            path = (path ?? "").Replace('\\', '/');
            int colon = path.IndexOf(':');
            int slash = path.IndexOf('/');
            return colon >= 0 && (slash < 0 || colon < slash) ? path.Substring(colon + 1) : path;
        }
    }

    public class GTPUOpenFileDialog : GTPUFileDialog
    {
        public GTPUOpenFileDialog()
        {
            Text = "Open";
        }
    }

    public class GTPUSaveFileDialog : GTPUFileDialog
    {
        public GTPUSaveFileDialog()
        {
            Text = "Save As";
        }

        /// <summary>Ask before OK replaces an existing file; on unless the caller turns it off.</summary>
        public bool OverwritePrompt { get; set; } = true;

        protected override void ActionItem_Click(object sender, EventArgs e)
        {
            if (!CompleteName())
            {
                return;
            }
            if (OverwritePrompt && NamedFileExists())
            {
                GTPUMessageBox.Show(this, ReplaceMessageBox_Closing,
                    Path.GetFileName(FileName) + " already exists.\nDo you want to replace it?", Text,
                    MessageBoxIcon.Warning, MessageBoxButtons.YesNo);
                return;
            }
            base.ActionItem_Click(sender, e);
        }

        private void ReplaceMessageBox_Closing(object sender, MessageBoxEventArgs e)
        {
            if (e.DialogResult == DialogResult.Yes)
            {
                base.ActionItem_Click(this, EventArgs.Empty);
            }
        }
    }

    public class GTPUFolderBrowserDialog : GTPUFileDialog
    {
        public GTPUFolderBrowserDialog()
        {
            Text = "Select Folder";
        }
    }
}
