// Stand-in for the pendant UI toolkit of the host: the power-source views and controls of the
// host framework: the numpad view, the progress view and the analog meter.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.AW.PowerSources.Controls
{
    /// <summary>A numpad view at the right side of its owner, typing into Target. OK is the ActionItem,
    /// Cancel the CancelItem.</summary>
    public class IntegratedPowerSourceNumPad : GTPUMasterDialog
    {
        private const int PadWidth = 220;
        private readonly TextBox _target;

        public IntegratedPowerSourceNumPad()
        {
            Dock = DockStyle.None;
            Size = new Size(PadWidth, 390);
            BackColor = Color.FromArgb(225, 228, 235);

            _target = new TextBox();
            _target.Bounds = new Rectangle(8, 8, 204, 30);
            _target.Font = TpsFont.Font12b;
            _target.Parent = MainPanel;
            NumKeys.Add(MainPanel, delegate { return _target; }, 8, 48);

            ActionItemEnabled = true;
            CancelItemEnabled = true;
        }

        public TextBox Target
        {
            get { return _target; }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            if (Parent != null)
            {
                Bounds = new Rectangle(Parent.ClientSize.Width - PadWidth, 0, PadWidth, Parent.ClientSize.Height);
            }
            base.OnParentChanged(e);
        }
    }

    /// <summary>A view with a message and a progress bar.</summary>
    public class IntegratedPowerSourceProgressWindow : GTPUMasterDialog
    {
        private readonly Label _message;
        private readonly ProgressBar _progressBar;

        public IntegratedPowerSourceProgressWindow()
        {
            _message = new Label();
            _message.Bounds = new Rectangle(40, 90, 560, 60);
            _message.Font = TpsFont.Font12b;
            _message.TextAlign = ContentAlignment.BottomCenter;
            _message.Parent = MainPanel;

            _progressBar = new ProgressBar();
            _progressBar.Bounds = new Rectangle(40, 170, 560, 30);
            _progressBar.Parent = MainPanel;
        }

        public string Message
        {
            get { return _message.Text; }
            set { _message.Text = value; }
        }

        public int Minimum
        {
            get { return _progressBar.Minimum; }
            set { _progressBar.Minimum = value; }
        }

        public int Maximum
        {
            get { return _progressBar.Maximum; }
            set { _progressBar.Maximum = value; }
        }

        public int Value
        {
            get { return _progressBar.Value; }
            set
            {
                _progressBar.Value = Math.Max(_progressBar.Minimum, Math.Min(value, _progressBar.Maximum));
                _progressBar.Refresh();
            }
        }
    }

    /// <summary>A dial: the Image as its face, a needle at Value of MaxLevel, and the Title below.</summary>
    public class ArcCtrlAnalogMeter : Control
    {
        private float _value;
        private float _maxLevel = 100;
        private Image _image;
        private string _title = "";
        private Font _titleFont = TpsFont.Font10;

        public ArcCtrlAnalogMeter()
        {
            DoubleBuffered = true;
        }

        public float Value
        {
            get { return _value; }
            set { _value = value; Invalidate(); }
        }

        public float MaxLevel
        {
            get { return _maxLevel; }
            set { _maxLevel = value; Invalidate(); }
        }

        public Image Image
        {
            get { return _image; }
            set { _image = value; Invalidate(); }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value ?? ""; Invalidate(); }
        }

        public Font TitleFont
        {
            get { return _titleFont; }
            set { _titleFont = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle face = ClientRectangle;
            if (_image != null)
            {
                g.DrawImage(_image, face);
            }
            else
            {
                g.DrawEllipse(Pens.Gray, 2, 2, Width - 5, Height - 5);
            }

            // The needle sweeps 270 degrees, from lower left (0) to lower right (MaxLevel).
            float fraction = _maxLevel > 0 ? Math.Max(0f, Math.Min(1f, _value / _maxLevel)) : 0f;
            double angle = (225 - 270 * fraction) * Math.PI / 180;
            PointF centre = new PointF(Width / 2f, Height / 2f);
            float length = Math.Min(Width, Height) * 0.4f;
            PointF tip = new PointF(centre.X + (float)(Math.Cos(angle) * length), centre.Y - (float)(Math.Sin(angle) * length));
            using (Pen needle = new Pen(Color.Red, 3))
            {
                g.DrawLine(needle, centre, tip);
            }
            g.FillEllipse(Brushes.Black, centre.X - 5, centre.Y - 5, 10, 10);

            Rectangle titleArea = new Rectangle(0, Height * 3 / 4, Width, Height / 4);
            TextRenderer.DrawText(g, _title, _titleFont ?? Font, titleArea, Color.Black,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
