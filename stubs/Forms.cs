// Stand-in for the pendant SDK's user interface (DRAVEVIO.Robotics.Tps.Windows.Forms): the input
// dialog with its command bar, message boxes, the alpha pad, the folder browser, fonts and the
// exception helpers, built on Windows Forms.
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// The pendant's input dialog: header labels, the main panel and the command bar, of the
    /// pendant's view size.
    /// </summary>
    public class GTPUMasterDialog_Input1 : UserControl
    {
        private MainMenu _menu;

        public GTPUMasterDialog_Input1()
        {
            Size = new Size(640, 480);
            MainPanel = new Panel { Dock = DockStyle.Fill };
            LabelAction = new Label { Dock = DockStyle.Top, Font = TpsFont.Font10b };
            LabelDescription = new Label { Dock = DockStyle.Top };
            LabelItemType = new Label { Dock = DockStyle.Top };
            LabelItem = new Label { Dock = DockStyle.Top };
            // Docked controls are laid out from the last added one, so the header reads from the top.
            Controls.AddRange(new Control[] { MainPanel, LabelAction, LabelDescription, LabelItemType, LabelItem });
        }

        public Label LabelItem { get; }
        public Label LabelItemType { get; }
        public Label LabelDescription { get; }
        public Label LabelAction { get; }
        public Panel MainPanel { get; }
        public Image Icon { get; set; }

        /// <summary>
        /// The command bar; its items call ActionItem_Click and CancelItem_Click.
        /// </summary>
        public MainMenu Menu
        {
            get { return _menu; }
            set
            {
                _menu = value;
                _menu.ActionItem.Click += (sender, e) => ActionItem_Click(sender, e);
                _menu.CancelItem.Click += (sender, e) => CancelItem_Click(sender, e);
                Controls.Add(_menu);
            }
        }

        public bool ActionItemEnabled
        {
            get { return _menu.ActionItem.Enabled; }
            set { _menu.ActionItem.Enabled = value; }
        }

        public bool CancelItemEnabled
        {
            get { return _menu.CancelItem.Enabled; }
            set { _menu.CancelItem.Enabled = value; }
        }

        protected virtual void ActionItem_Click(object sender, EventArgs e)
        {
            CloseMe();
        }

        protected virtual void CancelItem_Click(object sender, EventArgs e)
        {
            CloseMe();
        }

        /// <summary>
        /// Closes the window that holds the dialog, and the dialog with it.
        /// </summary>
        public void CloseMe()
        {
            FindForm().Close();
        }
    }

    /// <summary>
    /// The command bar at the foot of the dialog, with the action item and the cancel item.
    /// </summary>
    public class MainMenu : Panel
    {
        public MainMenu()
        {
            Dock = DockStyle.Bottom;
            Height = 40;
            ActionItem = new Button { Text = "OK", Dock = DockStyle.Right, Width = 110 };
            CancelItem = new Button { Text = "Cancel", Dock = DockStyle.Right, Width = 110 };
            Controls.Add(ActionItem);
            Controls.Add(CancelItem);
        }

        public Button ActionItem { get; }
        public Button CancelItem { get; }
    }

    public class Button : System.Windows.Forms.Button
    {
    }

    public class MessageBoxEventArgs : EventArgs
    {
    }

    public delegate void MessageBoxEventHandler(object sender, MessageBoxEventArgs e);

    /// <summary>
    /// A message box laid over its owner; its OK button closes it and calls the callback.
    /// </summary>
    public class GTPUMessageBox : Panel
    {
        public static void Show(Control owner, MessageBoxEventHandler callback, string text, string caption, MessageBoxIcon icon, MessageBoxButtons buttons)
        {
            GTPUMessageBox box = new GTPUMessageBox { Size = new Size(420, 160), BorderStyle = BorderStyle.FixedSingle, BackColor = SystemColors.Window };
            box.Location = new Point((owner.Width - box.Width) / 2, (owner.Height - box.Height) / 2);
            Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom, Height = 36 };
            ok.Click += (sender, e) =>
            {
                box.Dispose();
                callback?.Invoke(box, new MessageBoxEventArgs());
            };
            box.Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, Padding = new Padding(8) });
            box.Controls.Add(new Label { Text = caption, Dock = DockStyle.Top, Font = TpsFont.Font10b, Padding = new Padding(8, 4, 8, 0) });
            box.Controls.Add(ok);
            owner.Controls.Add(box);
            box.BringToFront();
        }
    }

    /// <summary>
    /// A window with one text box and OK and Cancel: both close it, OK with DialogResult OK.
    /// </summary>
    public class InputPad : Form
    {
        protected readonly TextBox Input = new TextBox { Location = new Point(10, 10), Width = 400 };

        public InputPad()
        {
            ClientSize = new Size(420, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.Manual;
            Button ok = new Button { Text = "OK", Location = new Point(190, 42), Width = 110 };
            Button cancel = new Button { Text = "Cancel", Location = new Point(300, 42), Width = 110 };
            ok.Click += (sender, e) => Answer(DialogResult.OK);
            cancel.Click += (sender, e) => Answer(DialogResult.Cancel);
            Controls.AddRange(new Control[] { Input, ok, cancel });
        }

        private void Answer(DialogResult result)
        {
            DialogResult = result;
            Close();
        }

        /// <summary>
        /// Shows the window over the foot of its owner, clear of the message boxes, and returns at once.
        /// </summary>
        public void ShowMe(Control owner)
        {
            Location = owner.PointToScreen(new Point((owner.Width - Width) / 2, owner.Height - Height));
            Show(owner);
        }
    }

    /// <summary>
    /// The pendant's alpha pad: a text box to type a text in.
    /// </summary>
    public class AlphaPad : InputPad
    {
        public string SelectedText
        {
            get { return Input.Text; }
            set { Input.Text = value; }
        }
    }

    /// <summary>
    /// The plainest folder browser: the path of a folder of this machine, to type in.
    /// </summary>
    public class GTPUFolderBrowserDialog : InputPad
    {
        public string InitialDirectory
        {
            get { return Input.Text; }
            set { Input.Text = value; }
        }

        public string SelectedPath
        {
            get { return Input.Text; }
            set { Input.Text = value; }
        }

        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }
    }

    public static class TpsFont
    {
        public static readonly Font Font10b = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold, GraphicsUnit.Pixel);
        public static readonly Font Font13 = new Font(FontFamily.GenericSansSerif, 13, FontStyle.Regular, GraphicsUnit.Pixel);
        public static readonly Font Font14b = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold, GraphicsUnit.Pixel);
    }

    public static class ExceptionHelp
    {
        public static void ReThrowException(object sender, string method, Exception ex)
        {
            ExceptionDispatchInfo.Capture(ex).Throw();
        }

        public static void GenerateException(object sender, string method, Exception ex)
        {
            throw new GeneralException(method + ": " + ex.Message, ex);
        }

        public static void HandleException(object sender, string method, Exception ex)
        {
            Console.Error.WriteLine("{0}.{1}: {2}", sender.GetType().Name, method, ex);
        }

        public static void TraceHandledSystemExceptions(object sender, string method, Exception ex)
        {
            HandleException(sender, method, ex);
        }
    }
}
