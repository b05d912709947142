// Stand-in for the pendant SDK's progress window (DRAVEVIO.Robotics.Tps.Controls): a framed
// control that shows its Text, WaitText and ActionText.
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    public class TpsCtrlProgressWnd : Panel
    {
        private readonly Label _text = new Label { Dock = DockStyle.Top };
        private readonly Label _waitText = new Label { Dock = DockStyle.Top };
        private readonly Label _actionText = new Label { Dock = DockStyle.Top };

        public TpsCtrlProgressWnd()
        {
            Size = new Size(400, 90);
            BorderStyle = BorderStyle.FixedSingle;
            BackColor = SystemColors.Info;
            _text.Font = new Font(Font, FontStyle.Bold);
            Controls.Add(_actionText);
            Controls.Add(_waitText);
            Controls.Add(_text);
        }

        public override string Text
        {
            get { return _text.Text; }
            set { _text.Text = value; }
        }

        public string WaitText
        {
            get { return _waitText.Text; }
            set { _waitText.Text = value; }
        }

        public string ActionText
        {
            get { return _actionText.Text; }
            set { _actionText.Text = value; }
        }
    }
}
