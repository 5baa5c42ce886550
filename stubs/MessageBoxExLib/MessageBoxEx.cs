// Stand-in for the MessageBoxEx library (served by no registry): only the members the product calls.
// A real Windows Forms dialog; Show returns the pressed button's name ("Ok", "Cancel"), or "Timeout"
// when Timeout milliseconds pass without an answer.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Utils.MessageBoxExLib
{
    public enum MessageBoxExIcon { Warning }

    public enum TimeoutResult { Timeout }

    public static class MessageBoxExManager
    {
        public static MessageBoxEx CreateMessageBox(string name)
        {
            // The name is ignored in this stub and each call gives a new box, unlike the
            // MessageBoxEx library, whose manager keeps each created box under its name.
            return new MessageBoxEx();
        }
    }

    public class MessageBoxEx
    {
        private readonly Form form = new Form();
        private readonly Label label = new Label();
        private readonly FlowLayoutPanel buttons = new FlowLayoutPanel();
        private string result;

        public string Text { get { return label.Text; } set { label.Text = value; } }
        public string Caption { get { return form.Text; } set { form.Text = value; } }
        /// <summary>
        /// The icon is stored but never drawn in this stub, unlike the library's box, which shows
        /// the chosen icon.
        /// </summary>
        public MessageBoxExIcon Icon { get; set; }
        /// <summary>Milliseconds until the box closes by itself; 0 waits for an answer.</summary>
        public int Timeout { get; set; }
        public TimeoutResult TimeoutResult { get; set; }

        public MessageBoxEx()
        {
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = form.MaximizeBox = false;
            form.ClientSize = new Size(340, 110);
            label.SetBounds(12, 12, 316, 50);
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.SetBounds(12, 70, 316, 32);
            form.Controls.Add(label);
            form.Controls.Add(buttons);
        }

        public void AddButtons(MessageBoxButtons kind)
        {
            if (kind == MessageBoxButtons.OKCancel)
            {
                AddButton("Cancel");
                AddButton("Ok");
            }
            else
            {
                AddButton("Ok");
            }
        }

        private void AddButton(string name)
        {
            var button = new Button { Text = name, Name = name };
            button.Click += (sender, e) => { result = name; form.Close(); };
            buttons.Controls.Add(button);
        }

        public string Show(IWin32Window owner)
        {
            result = null;
            Timer timer = null;
            if (Timeout > 0)
            {
                timer = new Timer { Interval = Timeout };
                timer.Tick += (sender, e) =>
                {
                    timer.Stop();
                    result = "Timeout";
                    form.Close();
                };
                timer.Start();
            }
            form.ShowDialog(owner);
            if (timer != null)
                timer.Dispose();
            return result ?? "Cancel";
        }
    }
}
