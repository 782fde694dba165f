using System.Drawing;
using System.Windows.Forms;
using DrasaVan.Notification;

namespace ZENVELOR.CommonForms
{
    /// <summary>
    /// Borderless progress window placed at the top of its owner: it lists each message that the
    /// given Events raise through Notify until it is closed.
    /// </summary>
    public class SplashFrm : Form
    {
        private readonly Events events;
        private readonly ListBox listBox_Messages = new ListBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.None };

        public SplashFrm(Events events, Point location, int width)
        {
            this.events = events;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Location = location;
            Size = new Size(width > 0 ? width : 400, 150);
            Controls.Add(listBox_Messages);
            events.Notify += Events_Notify;
            FormClosed += (s, e) => events.Notify -= Events_Notify;
        }

        private void Events_Notify(object sender, JobArgs args)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Events.NotifiedHandler(Events_Notify), sender, args);
                return;
            }
            listBox_Messages.Items.Add(args.Message);
            listBox_Messages.TopIndex = listBox_Messages.Items.Count - 1;
            // The window is shown while the caller keeps working on this thread, so it repaints
            // here rather than waiting for the message loop.
            listBox_Messages.Refresh();
        }
    }
}
