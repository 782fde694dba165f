// Stand-in for the AutoCAD host program: it does the host's part only. It opens a drawing in the AutoCAD
// stand-in (its plain text format, stubs/AutoCAD/README.md), loads the plug-in assemblies given by path,
// calls their IExtensionApplication, then reads command names from standard input and runs the matching
// [CommandMethod]; the command's prompts read the next lines through the stand-in's Editor.
// With no user at the screen, a Windows Forms message box is answered with its first button; its caption and text
// are written to standard output.
// Usage: mono AcadHost.exe DRAWING PLUGIN.dll [PLUGIN.dll ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;

namespace AcadHost
{
    internal static class Program
    {
        private static readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: AcadHost DRAWING PLUGIN.dll [PLUGIN.dll ...]");
                return 2;
            }
            var answer = new System.Windows.Forms.Timer { Interval = 100 };
            answer.Tick += (s, e) => AnswerMessageBoxes();
            answer.Start();
            var doc = Application.DocumentManager.Open(args[0]);
            var apps = new List<IExtensionApplication>();
            foreach (var path in args.Skip(1))
            {
                var asm = Assembly.LoadFrom(Path.GetFullPath(path));
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types.Where(t => Safe(() => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract, false)))
                {
                    var app = (IExtensionApplication)Activator.CreateInstance(t);
                    app.Initialize();
                    apps.Add(app);
                }
                // A type or method whose signature names an assembly the runtime lacks (WPF under Mono)
                // can't be loaded; its commands are looked up among the public methods, or skipped.
                foreach (var m in types.SelectMany(t => Safe(() => t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly),
                    Safe(() => t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly), new MethodInfo[0]))))
                {
                    var a = Safe(() => m.GetCustomAttribute<CommandMethodAttribute>(), null);
                    if (a != null) commands[a.GlobalName] = m;
                }
            }

            // As on the host's command line, a string the plug-in sends is typed in: each space or newline is an Enter.
            var typed = new Queue<string>();
            Console.SetIn(new TypedAhead(typed, Console.In));
            Console.Write("\nCommand: ");
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                Console.WriteLine(line);
                Run(line);
                while (doc.SentCommands.Count > 0) { var words = doc.SentCommands.Dequeue().Split(' ', '\n'); foreach (var w in words.Take(words.Length - 1)) typed.Enqueue(w); }
                if (System.Windows.Forms.Application.OpenForms.Count > 0) System.Windows.Forms.Application.DoEvents();
                Console.Write("\nCommand: ");
            }
            Console.WriteLine();
            // On exit the host closes its modeless windows and unloads the plug-ins.
            foreach (var f in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList()) f.Close();
            foreach (var app in apps) app.Terminate();
            return 0;
        }

        private static void AnswerMessageBoxes()
        {
            const BindingFlags field = BindingFlags.NonPublic | BindingFlags.Instance;
            foreach (var box in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                Console.Write("\nMessageBox " + box.Text + ": " + box.GetType().GetField("msgbox_text", field)?.GetValue(box));
                var first = (box.GetType().GetField("buttons", field)?.GetValue(box) as System.Windows.Forms.Button[])?.FirstOrDefault(b => b != null);
                if (first != null) first.PerformClick(); else box.Close();
            }
            // The plug-in's own message box is a plain Form with a label and its first button as AcceptButton.
            foreach (var box in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.GetType() == typeof(System.Windows.Forms.Form) && f.Modal && f.AcceptButton != null).ToList())
            {
                Console.Write("\nMessageBox " + box.Text + ": " + string.Join(" ", box.Controls.Cast<System.Windows.Forms.Control>().SelectMany(c => c.Controls.OfType<System.Windows.Forms.Label>()).Select(l => l.Text)));
                ((System.Windows.Forms.Button)box.AcceptButton).PerformClick();
            }
        }

        private sealed class TypedAhead : TextReader
        {
            private readonly Queue<string> typed;
            private readonly TextReader input;
            public TypedAhead(Queue<string> typed, TextReader input) { this.typed = typed; this.input = input; }
            public override string ReadLine() => typed.Count > 0 ? typed.Dequeue() : input.ReadLine();
        }

        private static T Safe<T>(Func<T> get, T fallback)
        {
            try { return get(); }
            catch (System.Exception) { return fallback; }
        }

        private static void Run(string text)
        {
            var name = text.Trim().Split(' ', '\n')[0].TrimStart('_', '.', '\'');
            if (name.Length == 0) return;
            // QSAVE, the host's own command, saves the drawing to its file.
            if (name.Equals("QSAVE", StringComparison.OrdinalIgnoreCase)) { var db = Application.DocumentManager.MdiActiveDocument.Database; db.SaveAs(db.Filename, Autodesk.AutoCAD.DatabaseServices.DwgVersion.Current); return; }
            if (!commands.TryGetValue(name, out var m))
            {
                // As on the host's command line, a system variable's name asks for its new value.
                object old = null;
                try { old = Application.GetSystemVariable(name); } catch (Autodesk.AutoCAD.Runtime.Exception) { }
                if (old == null) { Console.Write("Unknown command \"" + name.ToUpper() + "\"."); return; }
                var r = Application.DocumentManager.MdiActiveDocument.Editor.GetString("Enter new value for " + name.ToUpper() + " <" + old + ">: ");
                if (r.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK && r.StringResult.Length > 0)
                    Application.SetSystemVariable(name, Convert.ChangeType(r.StringResult, old.GetType(), System.Globalization.CultureInfo.InvariantCulture));
                return;
            }
            try
            {
                object target = null;
                if (!m.IsStatic && !instances.TryGetValue(m.DeclaringType, out target))
                    instances[m.DeclaringType] = target = Activator.CreateInstance(m.DeclaringType);
                m.Invoke(target, null);
            }
            catch (System.Exception e)
            {
                Console.Write("\nUnhandled exception in " + name.ToUpper() + ": " + (e.InnerException ?? e));
            }
        }
    }
}
