// Stand-in for Ookii.Dialogs.Wpf.VistaFolderBrowserDialog (package not served): the members that
// ZENVELOR calls, with the folder chosen through the Windows Forms folder browser.
namespace Ookii.Dialogs.Wpf
{
    /// <summary>Lets the user pick a folder; ShowDialog gives true when one was chosen.</summary>
    public class VistaFolderBrowserDialog
    {
        /// <summary>The text shown above the folder tree.</summary>
        public string Description { get; set; } = "";

        /// <summary>Shows the description as the title (the Windows Forms browser has only the one text).</summary>
        public bool UseDescriptionForTitle { get; set; }

        /// <summary>The folder shown first, and the chosen one after OK.</summary>
        public string SelectedPath { get; set; } = "";

        public bool ShowNewFolderButton { get; set; } = true;

        public bool? ShowDialog()
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = Description ?? "";
                dialog.SelectedPath = SelectedPath ?? "";
                dialog.ShowNewFolderButton = ShowNewFolderButton;
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return false;
                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}
