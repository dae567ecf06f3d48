// Stand-in for the pendant UI toolkit of the host: the alpha pad, a view for typing a text.
// SelectedText is the text in its box; OK is the ActionItem, Cancel the CancelItem.
using System;
using System.Drawing;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.AW.Tps
{
    public class AlphaPad : GTPUMasterDialog
    {
        private readonly System.Windows.Forms.TextBox _textBox;

        public AlphaPad()
        {
            _textBox = new System.Windows.Forms.TextBox();
            _textBox.Bounds = new Rectangle(40, 60, 560, 34);
            _textBox.Font = TpsFont.Font12;
            _textBox.Parent = MainPanel;
            ActionItemEnabled = true;
            CancelItemEnabled = true;
        }

        public string SelectedText
        {
            get { return _textBox.Text; }
            set { _textBox.Text = value ?? ""; }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent != null)
            {
                _textBox.SelectAll();
                _textBox.Focus();
            }
        }
    }
}
