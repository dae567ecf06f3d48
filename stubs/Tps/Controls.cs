// Stand-in for the pendant UI toolkit of the host: its fonts and its plain controls, thin
// subclasses of the WinForms ones.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>The pendant's fonts: the number is the size in points, "b" is bold.</summary>
    public static class TpsFont
    {
        public static readonly Font Font8 = Make(8, false);
        public static readonly Font Font9 = Make(9, false);
        public static readonly Font Font10 = Make(10, false);
        public static readonly Font Font10b = Make(10, true);
        public static readonly Font Font11 = Make(11, false);
        public static readonly Font Font11b = Make(11, true);
        public static readonly Font Font12 = Make(12, false);
        public static readonly Font Font12b = Make(12, true);
        public static readonly Font Font13b = Make(13, true);
        public static readonly Font Font20b = Make(20, true);

        private static Font Make(float size, bool bold)
        {
            return new Font(FontFamily.GenericSansSerif, size, bold ? FontStyle.Bold : FontStyle.Regular);
        }
    }

    /// <summary>Base of owner-drawn pendant controls.</summary>
    public class TpsControl : Control
    {
        public TpsControl()
        {
            DoubleBuffered = true;
        }
    }

    /// <summary>A text drawn centred over a background image.</summary>
    public class TpsCtrlImageLabel : Control
    {
        public TpsCtrlImageLabel()
        {
            DoubleBuffered = true;
            BackgroundImageLayout = ImageLayout.Stretch;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
        }
    }

    public class PictureBox : System.Windows.Forms.PictureBox
    {
    }

    /// <summary>A pick list: the user chooses one of the items.</summary>
    public class ComboBox : System.Windows.Forms.ComboBox
    {
        public ComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
        }
    }

    public class Button : System.Windows.Forms.Button
    {
    }

    public class GroupBox : System.Windows.Forms.GroupBox
    {
        /// <summary>The caption on the frame.</summary>
        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }
    }

    public class TabControl : System.Windows.Forms.TabControl
    {
        /// <summary>A page takes the size of the tab area when it is added (callers lay out its content
        /// from that size), also before the control is shown.</summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            if (!IsHandleCreated)
            {
                CreateHandle();
            }
            base.OnControlAdded(e);
            e.Control.Bounds = DisplayRectangle;
        }
    }

    public class TabPage : System.Windows.Forms.TabPage
    {
    }
}
