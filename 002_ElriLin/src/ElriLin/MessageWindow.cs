using System.Drawing;
using System.Windows.Forms;

namespace ElriLin
{
    /// <summary>
    /// The add-in's message box: a dialog with the message in a rich text box and OK, or Yes and No.
    /// The dialog is made when a message is shown, so that creating a MessageWindow needs no display.
    /// </summary>
    public class MessageWindow
    {
        private int richTextBoxHeightChange = 0;

        /// <summary>
        /// True when the user answered Yes to the last YesNo message.
        /// </summary>
        public bool YesNoDialog { get; private set; }

        /// <summary>
        /// Makes the message's text box taller (or shorter, with a negative change) for the next messages.
        /// </summary>
        public void ChangeRichTextBoxSize(int change)
        {
            richTextBoxHeightChange += change;
        }

        public void MessageBox(string text, string caption, Globals.MessageType messageType)
        {
            using (Form dialog = new Form())
            {
                RichTextBox richTextBox = new RichTextBox
                {
                    Text = text, ReadOnly = true, BorderStyle = BorderStyle.None, BackColor = SystemColors.Control,
                    Location = new Point(12, 12), Size = new Size(400, 80 + richTextBoxHeightChange)
                };
                dialog.Text = caption;
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.StartPosition = FormStartPosition.CenterScreen;
                dialog.MinimizeBox = false;
                dialog.MaximizeBox = false;
                dialog.ClientSize = new Size(424, richTextBox.Bottom + 45);
                dialog.Controls.Add(richTextBox);
                if (messageType == Globals.MessageType.YesNo)
                {
                    dialog.AcceptButton = AddButton(dialog, "Yes", DialogResult.Yes, 256);
                    dialog.CancelButton = AddButton(dialog, "No", DialogResult.No, 337);
                }
                else
                {
                    dialog.AcceptButton = dialog.CancelButton = AddButton(dialog, "OK", DialogResult.OK, 337);
                }
                YesNoDialog = dialog.ShowDialog() == DialogResult.Yes;
            }
        }

        private static Button AddButton(Form dialog, string text, DialogResult result, int left)
        {
            Button button = new Button { Text = text, DialogResult = result, Location = new Point(left, dialog.ClientSize.Height - 35), Size = new Size(75, 23) };
            dialog.Controls.Add(button);
            return button;
        }
    }
}
