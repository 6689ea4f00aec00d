using System;
using System.Drawing;
using System.Windows.Forms;
using Pridelio.ActivationTool.Common;
using Pridelio.ActivationTool.Properties;

namespace Pridelio.ActivationTool
{
    /// <summary>
    /// Modal message with up to three answers. The callback of the chosen answer runs after the
    /// dialog has closed; closing the dialog counts as the last answer.
    /// </summary>
    internal class MessageDialog : BaseDraggableForm
    {
        protected readonly Label messageLabel;
        protected readonly FlowLayoutPanel buttonPanel;

        protected MessageDialog(string message)
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = Color.FromArgb(201, 202, 203);
            ClientSize = new Size(400, 170);
            Padding = new Padding(15);

            messageLabel = new Label();
            messageLabel.Dock = DockStyle.Fill;
            messageLabel.Text = message;
            messageLabel.MouseDown += OnMouseDown;
            messageLabel.MouseMove += OnMouseMove;
            messageLabel.MouseUp += OnMouseUp;

            buttonPanel = new FlowLayoutPanel();
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.FlowDirection = FlowDirection.RightToLeft;
            buttonPanel.Height = 35;

            Controls.Add(messageLabel);
            Controls.Add(buttonPanel);
        }

        protected Button AddButton(string text, DialogResult result)
        {
            Button button = new Button();
            button.Text = text;
            button.DialogResult = result;
            button.AutoSize = true;
            buttonPanel.Controls.Add(button);
            return button;
        }

        /// <summary>
        /// With a third answer the first one is "Retry", else "Yes". The second answer is "Offline"
        /// when the offline mode is offered, else "No", and is left out when there is a third one.
        /// </summary>
        internal static void ShowMessage(Form owner, string message, bool offlineMode,
            Action<DialogResult> first, Action<DialogResult> second, Action<DialogResult> third)
        {
            DialogResult answer;
            using (MessageDialog dialog = new MessageDialog(message))
            {
                if (third != null)
                {
                    dialog.CancelButton = dialog.AddButton(Resources.CancelFlowBtnTitle, DialogResult.Cancel);
                }
                if (offlineMode || third == null)
                {
                    dialog.AddButton(offlineMode ? Resources.OfflineBtnTitle : Resources.NoBtnTitle, DialogResult.No);
                }
                dialog.AcceptButton = dialog.AddButton(third != null ? Resources.RetryBtnTitle : Resources.YesBtnTitle, DialogResult.Yes);
                answer = dialog.ShowDialog(owner);
            }

            Action<DialogResult> callback = answer == DialogResult.Yes ? first : answer == DialogResult.No ? second : (third ?? second);
            if (callback != null)
            {
                callback(answer);
            }
        }
    }

    /// <summary>
    /// Plain modal message with an OK button.
    /// </summary>
    internal class CustomMessageBox : MessageDialog
    {
        public CustomMessageBox(string message)
            : base(message)
        {
            AcceptButton = AddButton(Resources.OkBtnTitle, DialogResult.OK);
        }
    }

    /// <summary>
    /// Asks whether to save the offline request file.
    /// </summary>
    internal class SaveRequestDialog : MessageDialog
    {
        private SaveRequestDialog(string message)
            : base(message)
        {
            CancelButton = AddButton(Resources.CancelFlowBtnTitle, DialogResult.Cancel);
            AcceptButton = AddButton(Resources.SaveBtnTitle, DialogResult.OK);
        }

        internal static void Show(Form owner, string message, Action<DialogResult> save, Action<DialogResult> cancel)
        {
            DialogResult answer;
            using (SaveRequestDialog dialog = new SaveRequestDialog(message))
            {
                answer = dialog.ShowDialog(owner);
            }
            (answer == DialogResult.OK ? save : cancel)(answer);
        }
    }

    /// <summary>
    /// Asks the user for one line of text.
    /// </summary>
    internal class TextInputDialog : MessageDialog
    {
        private readonly TextBox inputBox;

        private TextInputDialog(string message, bool isPassword)
            : base(message)
        {
            inputBox = new TextBox();
            inputBox.Dock = DockStyle.Bottom;
            inputBox.UseSystemPasswordChar = isPassword;
            Controls.Add(inputBox);
            inputBox.BringToFront();
            messageLabel.BringToFront();
            CancelButton = AddButton(Resources.CancelFlowBtnTitle, DialogResult.Cancel);
            AcceptButton = AddButton(Resources.OkBtnTitle, DialogResult.OK);
        }

        internal static void RequestText(Form owner, string message, bool isPassword, Action<string> input, Action<DialogResult> cancel)
        {
            DialogResult answer;
            string text;
            using (TextInputDialog dialog = new TextInputDialog(message, isPassword))
            {
                answer = dialog.ShowDialog(owner);
                text = dialog.inputBox.Text.Trim();
            }
            if (answer == DialogResult.OK)
            {
                input(text);
            }
            else
            {
                cancel(answer);
            }
        }
    }
}
