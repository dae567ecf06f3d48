// Stand-in for the pendant UI toolkit of the host: the message box, a small view with a text and
// one button per answer, shown over the owner's top-level control. A click closes it and calls the
// handler with the answer and the state object. GTPUMessageBox.Open lists the boxes now shown.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    public delegate void MessageBoxEventHandler(object sender, MessageBoxEventArgs e);

    public class MessageBoxEventArgs : EventArgs
    {
        private readonly DialogResult _dialogResult;
        private readonly object _state;

        public MessageBoxEventArgs(DialogResult dialogResult, object state)
        {
            _dialogResult = dialogResult;
            _state = state;
        }

        /// <summary>The answer the user clicked.</summary>
        public DialogResult DialogResult
        {
            get { return _dialogResult; }
        }

        /// <summary>The state object given to Show.</summary>
        public object State
        {
            get { return _state; }
        }
    }

    public class GTPUMessageBox : UserControl
    {
        private static readonly List<GTPUMessageBox> _open = new List<GTPUMessageBox>();
        private static readonly ReadOnlyCollection<GTPUMessageBox> _openView = _open.AsReadOnly();

        private readonly MessageBoxEventHandler _handler;
        private readonly object _state;
        private readonly DialogResult[] _answers;
        private readonly string _caption;

        private GTPUMessageBox(string text, string caption, MessageBoxIcon icon, MessageBoxButtons buttons,
            MessageBoxEventHandler handler, object state)
        {
            _handler = handler;
            _state = state;
            _caption = caption ?? "";
            _answers = Answers(buttons);
            Text = text ?? "";

            Size = new Size(440, 200);
            BorderStyle = BorderStyle.FixedSingle;
            BackColor = Color.White;

            System.Windows.Forms.Label title = new System.Windows.Forms.Label();
            title.Bounds = new Rectangle(0, 0, 438, 26);
            title.BackColor = Color.FromArgb(40, 70, 120);
            title.ForeColor = Color.White;
            title.Font = TpsFont.Font11b;
            title.TextAlign = ContentAlignment.MiddleLeft;
            title.Text = _caption;
            Controls.Add(title);

            int textLeft = 12;
            Icon sign = IconOf(icon);
            if (sign != null)
            {
                System.Windows.Forms.PictureBox picture = new System.Windows.Forms.PictureBox();
                picture.Bounds = new Rectangle(12, 40, 32, 32);
                picture.Image = sign.ToBitmap();
                Controls.Add(picture);
                textLeft = 56;
            }

            System.Windows.Forms.Label message = new System.Windows.Forms.Label();
            message.Bounds = new Rectangle(textLeft, 36, 426 - textLeft, 106);
            message.Font = TpsFont.Font11;
            message.Text = Text;
            Controls.Add(message);

            int x = 438 - _answers.Length * 104;
            foreach (DialogResult answer in _answers)
            {
                System.Windows.Forms.Button button = new System.Windows.Forms.Button();
                button.Bounds = new Rectangle(x, 152, 100, 40);
                button.Font = TpsFont.Font10b;
                button.Text = answer.ToString();
                button.Click += delegate { Click(answer); };
                Controls.Add(button);
                x += 104;
            }
        }

        /// <summary>The message boxes now shown, oldest first.</summary>
        public static ReadOnlyCollection<GTPUMessageBox> Open
        {
            get { return _openView; }
        }

        public string Caption
        {
            get { return _caption; }
        }

        public static void Show(Control owner, MessageBoxEventHandler handler, string text, string caption,
            MessageBoxIcon icon, MessageBoxButtons buttons)
        {
            Show(owner, handler, text, caption, icon, buttons, null);
        }

        public static void Show(Control owner, MessageBoxEventHandler handler, string text, string caption,
            MessageBoxIcon icon, MessageBoxButtons buttons, object state)
        {
            GTPUMessageBox box = new GTPUMessageBox(text, caption, icon, buttons, handler, state);
            _open.Add(box);
            Control host = owner;
            while (host != null && host.Parent != null)
            {
                host = host.Parent;
            }
            if (host != null)
            {
                box.Location = new Point(Math.Max(0, (host.ClientSize.Width - box.Width) / 2),
                    Math.Max(0, (host.ClientSize.Height - box.Height) / 2));
                box.Parent = host;
                box.BringToFront();
            }
        }

        /// <summary>Does what a click on the answer's button does: closes the box and calls the handler.</summary>
        public new void Click(DialogResult answer)
        {
            if (Array.IndexOf(_answers, answer) < 0)
            {
                throw new ArgumentException("The message box has no button " + answer, "answer");
            }
            if (!_open.Remove(this))
            {
                return;
            }
            Control host = Parent;
            Parent = null;
            if (host != null && host.IsHandleCreated)
            {
                host.BeginInvoke(new MethodInvoker(Dispose));
            }
            else
            {
                Dispose();
            }
            if (_handler != null)
            {
                _handler(this, new MessageBoxEventArgs(answer, _state));
            }
        }

        protected override void Dispose(bool disposing)
        {
            // A box that goes with its window is no longer open.
            _open.Remove(this);
            base.Dispose(disposing);
        }

        private static DialogResult[] Answers(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.YesNo: return new[] { DialogResult.Yes, DialogResult.No };
                // Any button set other than YesNo, such as OKCancel or YesNoCancel, gets one OK
                // button in this stub, whereas the pendant's message box shows the buttons that
                // the set names; Click then throws for any answer but OK.
                default: return new[] { DialogResult.OK };
            }
        }

        private static Icon IconOf(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Error: return SystemIcons.Error;
                case MessageBoxIcon.Question: return SystemIcons.Question;
                case MessageBoxIcon.Warning: return SystemIcons.Warning;
                case MessageBoxIcon.Information: return SystemIcons.Information;
                default: return null;
            }
        }
    }
}
