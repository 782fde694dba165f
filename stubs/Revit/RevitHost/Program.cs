// Stand-in for the Revit host program: it does the host's part only. Its document is a small plain file (format in
// stubs/Revit/README.md). It calls the plug-in's IExternalApplication.OnStartup (RevitCommand) with the stand-in
// UIControlledApplication (before any document, as at the host's start), opens the document, raises Idling once
// (the plug-in builds its ribbon then), and runs the external command whose class name it is given, as its ribbon
// button would: the button's assembly and class are loaded and Execute is called; one more idle turn then runs the
// external events the command raised. Picks and TaskDialog choices are read from standard input by the stand-in.
// With no user at the screen, a Windows Forms message box is answered with its first button, another modal dialog with
// its accept button; their caption and text are written to standard output.
// Usage: mono RevitHost.exe DOCUMENT [CLASSNAME ...]   (CLASSNAME as on the ribbon, with or without its namespace)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: RevitHost DOCUMENT [CLASSNAME ...]");
                return 2;
            }
            var uiApp = Start(args[0]);
            int failed = 0;
            foreach (var name in args.Skip(1))
            {
                var message = "";
                var result = Run(uiApp, name, ref message);
                Console.WriteLine(name + ": " + result + (string.IsNullOrEmpty(message) ? "" : " " + message));
                if (result == Result.Failed)
                    failed++;
            }
            foreach (var f in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList()) f.Close();
            return failed;
        }

        // The add-in manifest names the plug-in assembly and its application class.
        static readonly string plugin = Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "SelreVel.dll");

        /// <summary>The host's start: the plug-in's OnStartup, the document opened, one idle turn (the ribbon is built).</summary>
        public static UIApplication Start(string document)
        {
            var answer = new System.Windows.Forms.Timer { Interval = 100 };
            answer.Tick += (s, e) => AnswerMessageBoxes();
            answer.Start();
            var uiApp = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            // The host's main window, which owns the plug-in's modeless forms.
            uiApp.MainWindowHandle = new System.Windows.Forms.Form { Text = "Revit" }.Handle;
            var ctrApp = new UIControlledApplication(uiApp);
            var appType = Assembly.LoadFrom(plugin).GetType("SelreVel.Revit.RevitCommand", true);
            var app = (IExternalApplication)Activator.CreateInstance(appType, true);
            Console.WriteLine("OnStartup: " + app.OnStartup(ctrApp));

            uiApp.OpenAndActivateDocument(document);
            uiApp.RaiseIdling();
            Console.WriteLine("Ribbon: " + Buttons(uiApp).Count + " buttons");
            return uiApp;
        }

        static List<PushButton> Buttons(UIApplication uiApp) => uiApp.GetRibbonPanels().SelectMany(p => p.GetItems())
            .SelectMany(i => i is PulldownButton pd ? pd.GetItems() : new List<RibbonItem> { i }).OfType<PushButton>().ToList();

        /// <summary>Runs the external command of the class name as its ribbon button would, then one idle turn.</summary>
        public static Result Run(UIApplication uiApp, string name, ref string message)
        {
            var button = Buttons(uiApp).FirstOrDefault(b => b.ClassName == name || b.ClassName.EndsWith("." + name));
            // A command not on the ribbon is taken from the plug-in assembly, as an add-in manifest entry would be.
            var assembly = button != null ? button.AssemblyName : plugin;
            var className = button != null ? button.ClassName : (name.Contains(".") ? name : "SelreVel.Revit." + name);
            var result = Result.Failed;
            try
            {
                var type = Assembly.LoadFrom(assembly).GetType(className, true);
                var command = (IExternalCommand)Activator.CreateInstance(type);
                result = command.Execute(new ExternalCommandData(uiApp), ref message, new ElementSet());
                uiApp.RaiseIdling();
                System.Windows.Forms.Application.DoEvents();
            }
            catch (Exception e)
            {
                message = (e.InnerException ?? e).ToString();
            }
            return result;
        }

        private static void AnswerMessageBoxes()
        {
            const BindingFlags field = BindingFlags.NonPublic | BindingFlags.Instance;
            foreach (var box in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                var text = box.GetType().GetField("msgbox_text", field)?.GetValue(box);
                Console.WriteLine("MessageBox " + box.Text + ": " + text);
                var buttons = box.GetType().GetField("buttons", field)?.GetValue(box) as System.Windows.Forms.Button[];
                var first = buttons?.FirstOrDefault(b => b != null);
                if (first != null) first.PerformClick(); else box.Close();
            }
            // The product's own modal dialogs are answered with their accept button.
            foreach (var dialog in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.Modal && f.GetType().Name != "MessageBoxForm").ToList())
            {
                Console.WriteLine("Dialog " + dialog.Text + ": " + string.Join(" ", Labels(dialog)));
                if (dialog.AcceptButton is System.Windows.Forms.Button accept) accept.PerformClick(); else dialog.Close();
            }
        }

        static IEnumerable<string> Labels(System.Windows.Forms.Control control) => control.Controls.Cast<System.Windows.Forms.Control>()
            .SelectMany(c => (c is System.Windows.Forms.Label ? new[] { c.Text } : new string[0]).Concat(Labels(c)));
    }
}
