// Stand-in for the pendant UI toolkit of the host: its picture button, drop-down button and
// numpad panel, and the digit keys that the numpads share.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>A button drawn as an image: UpImage, or DownImage while pressed. Until it is given a size
    /// it takes the size of its UpImage.</summary>
    public class TpsCtrlPicButtonEx : Control
    {
        private Image _upImage;
        private Image _downImage;
        private bool _pressed;
        private bool _sized;
        private bool _fitting;

        public TpsCtrlPicButtonEx()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            DoubleBuffered = true;
        }

        public Image UpImage
        {
            get { return _upImage; }
            set
            {
                _upImage = value;
                if (!_sized && value != null)
                {
                    _fitting = true;
                    Size = value.Size;
                    _fitting = false;
                }
                Invalidate();
            }
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            _sized |= !_fitting && (specified & BoundsSpecified.Size) != 0;
            base.SetBoundsCore(x, y, width, height, specified);
        }

        public Image DownImage
        {
            get { return _downImage; }
            set { _downImage = value; Invalidate(); }
        }

        /// <summary>Left of the image, which is centred in the button.</summary>
        public int ImageLeft
        {
            get { return _upImage == null ? 0 : (Width - _upImage.Width) / 2; }
        }

        /// <summary>Top of the image, which is centred in the button.</summary>
        public int ImageTop
        {
            get { return _upImage == null ? 0 : (Height - _upImage.Height) / 2; }
        }

        /// <summary>Does what a user's click does: raises Click, unless the button is disabled.</summary>
        public void PerformClick()
        {
            if (Enabled)
            {
                OnClick(EventArgs.Empty);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Image image = _pressed && _downImage != null ? _downImage : _upImage;
            if (image != null)
            {
                e.Graphics.DrawImage(image, ImageLeft, ImageTop, image.Width, image.Height);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            _pressed = true;
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _pressed = false;
            Invalidate();
            base.OnMouseUp(e);
        }
    }

    /// <summary>An entry of a TpsCtrlDropDownMenu.</summary>
    public class TpsCtrlDropDownMenuItem : IDisposable
    {
        public TpsCtrlDropDownMenuItem(Image up, Image down, string text)
        {
            UpImage = up;
            DownImage = down;
            Text = text ?? "";
        }

        internal Image UpImage { get; private set; }

        internal Image DownImage { get; private set; }

        internal string Text { get; private set; }

        public void Dispose()
        {
            // The images belong to the resource manager.
        }
    }

    /// <summary>A button that shows its selected item; a click opens the list of items, and picking one
    /// sets SelectedIndex and raises Click.</summary>
    public class TpsCtrlDropDownMenu : Control
    {
        private readonly List<TpsCtrlDropDownMenuItem> _items = new List<TpsCtrlDropDownMenuItem>();
        private int _selectedIndex = -1;
        private bool _pressed;

        public TpsCtrlDropDownMenu()
        {
            SetStyle(ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, false);
            DoubleBuffered = true;
            Size = new Size(65, 76);
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { _selectedIndex = value; Invalidate(); }
        }

        public void AddItem(TpsCtrlDropDownMenuItem item)
        {
            _items.Add(item);
            Invalidate();
        }

        public void Clear()
        {
            _items.Clear();
            _selectedIndex = -1;
            Invalidate();
        }

        /// <summary>Does what a user's pick of item <paramref name="index"/> does: selects it and raises
        /// Click. Nothing happens when the button is disabled.</summary>
        public void Pick(int index)
        {
            if (index < 0 || index >= _items.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            if (!Enabled)
            {
                return;
            }
            SelectedIndex = index;
            OnClick(EventArgs.Empty);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_selectedIndex < 0 || _selectedIndex >= _items.Count)
            {
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Color.Gray, ButtonBorderStyle.Solid);
                return;
            }
            TpsCtrlDropDownMenuItem item = _items[_selectedIndex];
            Image image = _pressed && item.DownImage != null ? item.DownImage : item.UpImage;
            if (image != null)
            {
                e.Graphics.DrawImage(image, ClientRectangle);
            }
            else
            {
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Color.Gray, ButtonBorderStyle.Solid);
            }
            using (StringFormat format = new StringFormat())
            using (Brush brush = new SolidBrush(Enabled ? ForeColor : SystemColors.GrayText))
            {
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Far;
                e.Graphics.DrawString(item.Text, Font, brush, ClientRectangle, format);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            _pressed = true;
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _pressed = false;
            Invalidate();
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Left || !ClientRectangle.Contains(e.Location) || _items.Count == 0)
            {
                return;
            }
            System.Windows.Forms.ContextMenu list = new System.Windows.Forms.ContextMenu();
            for (int i = 0; i < _items.Count; i++)
            {
                int index = i;
                System.Windows.Forms.MenuItem line = new System.Windows.Forms.MenuItem(_items[i].Text);
                line.Checked = i == _selectedIndex;
                line.Click += delegate { Pick(index); };
                list.MenuItems.Add(line);
            }
            list.Collapse += delegate { BeginInvoke(new MethodInvoker(list.Dispose)); };
            list.Show(this, new Point(0, Height));
        }
    }

    /// <summary>What TpsCtrlNumPadWrapper.TargetWrapper gives: the target text box of the numpad.</summary>
    public class TpsCtrlNumPadTargetWrapper
    {
        private readonly TpsCtrlNumPadWrapper _numPad;

        internal TpsCtrlNumPadTargetWrapper(TpsCtrlNumPadWrapper numPad)
        {
            _numPad = numPad;
        }

        public TextBox TextBox
        {
            get { return _numPad.Target; }
        }

        public void SelectAll()
        {
            if (_numPad.Target != null)
            {
                _numPad.Target.SelectAll();
            }
        }

        public void Focus()
        {
            if (_numPad.Target != null)
            {
                _numPad.Target.Focus();
            }
        }
    }

    /// <summary>An on-screen numpad panel that types into the Target text box, with the limits shown.
    /// OK and Cancel set DialogResult, take the panel off its parent and raise Closed.</summary>
    public class TpsCtrlNumPadWrapper : UserControl
    {
        private readonly TpsCtrlNumPadTargetWrapper _targetWrapper;
        private readonly System.Windows.Forms.Label _limitTitle;
        private readonly System.Windows.Forms.Label _limits;
        private bool _displayLimits = true;
        private float _min;
        private float _max;

        public TpsCtrlNumPadWrapper()
        {
            _targetWrapper = new TpsCtrlNumPadTargetWrapper(this);
            Size = new Size(220, 390);
            BorderStyle = BorderStyle.FixedSingle;
            BackColor = Color.FromArgb(225, 228, 235);

            _limitTitle = new System.Windows.Forms.Label();
            _limitTitle.Bounds = new Rectangle(8, 6, 200, 22);
            _limitTitle.Font = TpsFont.Font10b;
            Controls.Add(_limitTitle);

            _limits = new System.Windows.Forms.Label();
            _limits.Bounds = new Rectangle(8, 28, 200, 44);
            _limits.Font = TpsFont.Font10;
            Controls.Add(_limits);

            NumKeys.Add(this, delegate { return Target; }, 8, 80);

            System.Windows.Forms.Button ok = new System.Windows.Forms.Button();
            ok.Bounds = new Rectangle(8, 332, 98, 44);
            ok.Text = "OK";
            ok.Click += delegate { Ok(); };
            Controls.Add(ok);

            System.Windows.Forms.Button cancel = new System.Windows.Forms.Button();
            cancel.Bounds = new Rectangle(110, 332, 98, 44);
            cancel.Text = "Cancel";
            cancel.Click += delegate { Cancel(); };
            Controls.Add(cancel);
        }

        /// <summary>Raised after OK or Cancel took the panel off its parent.</summary>
        public event EventHandler Closed;

        public TextBox Target { get; set; }

        public TpsCtrlNumPadTargetWrapper TargetWrapper
        {
            get { return _targetWrapper; }
        }

        public DialogResult DialogResult { get; private set; }

        public bool DisplayLimits
        {
            get { return _displayLimits; }
            set { _displayLimits = _limits.Visible = _limitTitle.Visible = value; }
        }

        public string LimitTitleText
        {
            get { return _limitTitle.Text; }
            set { _limitTitle.Text = value; }
        }

        public Font LimitFont
        {
            get { return _limits.Font; }
            set { _limits.Font = value; _limitTitle.Font = value; }
        }

        public float Min
        {
            get { return _min; }
            set { _min = value; ShowLimits(); }
        }

        public float Max
        {
            get { return _max; }
            set { _max = value; ShowLimits(); }
        }

        /// <summary>Does what the OK key does. With the limits displayed, a value that is no number or lies
        /// outside Min..Max is refused with a message and the numpad stays open.</summary>
        public void Ok()
        {
            float value;
            if (_displayLimits && Target != null && (!float.TryParse(Target.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                || value < _min || value > _max))
            {
                GTPUMessageBox.Show(this, null, "The value must be a number from " + Limit(_min) + " to " + Limit(_max) + ".",
                    _limitTitle.Text, MessageBoxIcon.Error, MessageBoxButtons.OK);
                Target.SelectAll();
                return;
            }
            Close(DialogResult.OK);
        }

        /// <summary>Does what the Cancel key does.</summary>
        public void Cancel()
        {
            Close(DialogResult.Cancel);
        }

        private void Close(DialogResult result)
        {
            DialogResult = result;
            Parent = null;
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }

        private void ShowLimits()
        {
            _limits.Text = "Min: " + Limit(_min) + "\nMax: " + Limit(_max);
        }

        private static string Limit(float value)
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>The keys 0-9, '.', '-' and backspace, typing into a text box.</summary>
    internal static class NumKeys
    {
        private static readonly string[] Keys = { "7", "8", "9", "4", "5", "6", "1", "2", "3", "0", ".", "-", "<-" };

        internal static void Add(Control parent, Func<TextBox> target, int left, int top)
        {
            for (int i = 0; i < Keys.Length; i++)
            {
                string key = Keys[i];
                System.Windows.Forms.Button button = new System.Windows.Forms.Button();
                button.Bounds = new Rectangle(left + (i % 3) * 68, top + (i / 3) * 48, 64, 44);
                button.Font = TpsFont.Font12b;
                button.Text = key;
                button.TabStop = false;
                button.Click += delegate { Press(target(), key); };
                parent.Controls.Add(button);
            }
        }

        private static void Press(TextBox box, string key)
        {
            if (box == null)
            {
                return;
            }
            if (key == "<-")
            {
                if (box.SelectionLength == 0 && box.SelectionStart > 0)
                {
                    box.Select(box.SelectionStart - 1, 1);
                }
                box.SelectedText = "";
            }
            else
            {
                box.SelectedText = key;
            }
        }
    }
}
