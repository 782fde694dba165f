// Stand-in for the Revit host's TaskDialog: the text goes to standard output, the choice is read from standard input.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.UI
{
    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Retry = 4, Yes = 6, No = 7, Close = 8, CommandLink1 = 1001, CommandLink2 = 1002, CommandLink3 = 1003, CommandLink4 = 1004 }
    public enum TaskDialogCommandLinkId { CommandLink1 = 1001, CommandLink2 = 1002, CommandLink3 = 1003, CommandLink4 = 1004 }
    [Flags] public enum TaskDialogCommonButtons { None = 0, Ok = 1, Yes = 2, No = 4, Cancel = 8, Retry = 16, Close = 32 }

    public class TaskDialog
    {
        readonly SortedDictionary<TaskDialogCommandLinkId, string> links = new SortedDictionary<TaskDialogCommandLinkId, string>();
        public TaskDialog(string title) { Title = title; }
        public string Title { get; set; }
        public string MainInstruction { get; set; }
        public string MainContent { get; set; }
        public TaskDialogCommonButtons CommonButtons { get; set; } = TaskDialogCommonButtons.None;
        public TaskDialogResult DefaultButton { get; set; }
        public void AddCommandLink(TaskDialogCommandLinkId id, string text) { links[id] = text; }

        public static TaskDialogResult Show(string title, string mainInstruction) => new TaskDialog(title) { MainInstruction = mainInstruction, CommonButtons = TaskDialogCommonButtons.Close }.Show();

        /// <summary>With command links or more than one button an answer is read: a link number, or a button name.</summary>
        public TaskDialogResult Show()
        {
            Console.WriteLine("[" + Title + "] " + MainInstruction);
            if (!string.IsNullOrEmpty(MainContent)) Console.WriteLine(MainContent);
            foreach (var l in links) Console.WriteLine("  " + ((int)l.Key - 1000) + ") " + l.Value);
            var buttons = Enum.GetValues(typeof(TaskDialogCommonButtons)).Cast<TaskDialogCommonButtons>().Where(b => b != 0 && CommonButtons.HasFlag(b)).ToList();
            // With no command link and at most one button the result is returned without reading
            // any input; Revit still shows the dialog and waits for the click.
            if (links.Count == 0 && buttons.Count <= 1)
                return buttons.Count == 1 ? (TaskDialogResult)Enum.Parse(typeof(TaskDialogResult), buttons[0].ToString()) : TaskDialogResult.Close;
            if (buttons.Count > 0) Console.WriteLine("  [" + string.Join("/", buttons) + "]");
            var line = Console.ReadLine()?.Trim();
            if (string.IsNullOrEmpty(line)) return links.Count > 0 ? TaskDialogResult.Cancel : DefaultButton;
            if (int.TryParse(line, out var n) && links.ContainsKey((TaskDialogCommandLinkId)(1000 + n))) return (TaskDialogResult)(1000 + n);
            return Enum.TryParse(line, true, out TaskDialogCommonButtons b) && CommonButtons.HasFlag(b) ? (TaskDialogResult)Enum.Parse(typeof(TaskDialogResult), b.ToString()) : TaskDialogResult.Cancel;
        }
    }
}
