/*
 * Shows a list of lines in a read-only text box that fills a 600 by 400 window centred on its
 * parent; callers pass the lines through SetReleaseNotes.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TelbeVia
{
    /// <summary>
    /// Shows the release notes of a product version ("What's New").
    /// </summary>
    public class ReleaseNotesFrm : Form
    {
        TextBox txt_ReleaseNotes;

        public ReleaseNotesFrm()
        {
            txt_ReleaseNotes = new TextBox() { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill };
            Controls.Add(txt_ReleaseNotes);
            ClientSize = new Size(600, 400);
            StartPosition = FormStartPosition.CenterParent;
            Text = "SELLARIO Release Notes";
        }

        public void SetReleaseNotes(List<string> releaseNotes)
        {
            // Each string becomes one line, and long lines scroll sideways instead of wrapping.
            txt_ReleaseNotes.Lines = releaseNotes.ToArray();
        }
    }
}
