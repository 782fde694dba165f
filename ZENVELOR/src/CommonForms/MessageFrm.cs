using System.Drawing;
using System.Windows.Forms;
using DrasaVan.BusinessLayer.Settings;

namespace ZENVELOR.CommonForms
{
    /// <summary>
    /// A message the user can turn off: each message belongs to a section
    /// (MessageSection.Functions), and "Don't show this message again" stores false for that
    /// section in the application settings, after which Show returns OK without showing it.
    /// General_ShowAlways messages cannot be turned off. The sections can be turned on again in
    /// the application settings.
    /// </summary>
    public class MessageFrm : Form
    {
        private readonly CheckBox checkBox_DontShow = new CheckBox { Text = "Don't show this message again", AutoSize = true };

        private MessageFrm(string text, string caption, MessageBoxButtons buttons, bool canHide)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(10);
            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            // Tables of results come as monospaced text with aligned columns.
            layout.Controls.Add(new Label { Text = text, AutoSize = true, MaximumSize = new Size(900, 0), Font = text.Contains("|") ? new Font(FontFamily.GenericMonospace, 9) : Font });
            if (canHide)
                layout.Controls.Add(checkBox_DontShow);
            var buttonPanel = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Anchor = AnchorStyles.Right };
            foreach (var result in ButtonResults(buttons))
                buttonPanel.Controls.Add(new Button { Text = result.ToString(), DialogResult = result });
            layout.Controls.Add(buttonPanel);
            Controls.Add(layout);
        }

        private static DialogResult[] ButtonResults(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: return new[] { DialogResult.Cancel, DialogResult.OK };
                case MessageBoxButtons.YesNo: return new[] { DialogResult.No, DialogResult.Yes };
                case MessageBoxButtons.YesNoCancel: return new[] { DialogResult.Cancel, DialogResult.No, DialogResult.Yes };
                case MessageBoxButtons.RetryCancel: return new[] { DialogResult.Cancel, DialogResult.Retry };
                case MessageBoxButtons.AbortRetryIgnore: return new[] { DialogResult.Ignore, DialogResult.Retry, DialogResult.Abort };
                default: return new[] { DialogResult.OK };
            }
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageSection.Functions section)
        {
            var displayMessages = Settings.Instance.MessageSection.DisplayMessages;
            bool canHide = section != MessageSection.Functions.General_ShowAlways;
            if (canHide && displayMessages.TryGetValue(section, out bool display) && !display)
                return DialogResult.OK;

            using (var frm = new MessageFrm(text, caption, buttons, canHide))
            {
                var result = frm.ShowDialog();
                displayMessages[section] = !frm.checkBox_DontShow.Checked;
                if (frm.checkBox_DontShow.Checked)
                    Settings.Update();
                return result;
            }
        }
    }
}
