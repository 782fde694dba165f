// Stand-in for the AutoCAD host's user-interface windows (Autodesk.AutoCAD.Windows in acmgd): the colour
// dialog answered from standard input, and palette sets shown as plain Windows Forms windows.
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>The host's colour picker: asks on the command line for a colour index or r,g,b; an empty answer cancels.</summary>
    public class ColorDialog
    {
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);

        public DialogResult ShowDialog()
        {
            Console.Write("\nColor (index or r,g,b) <" + Color.ColorNameForDisplay + ">: ");
            var s = Console.In.ReadLine();
            Console.WriteLine(s ?? "*Cancel*");
            s = s?.Trim();
            if (string.IsNullOrEmpty(s)) return DialogResult.Cancel;
            var v = s.Split(',');
            if (v.Length == 3 && v.All(x => byte.TryParse(x, NumberStyles.Integer, CultureInfo.InvariantCulture, out _)))
                Color = Color.FromRgb(byte.Parse(v[0]), byte.Parse(v[1]), byte.Parse(v[2]));
            else if (short.TryParse(s, out short i) && i >= 0 && i <= 256)
                Color = Color.FromColorIndex(i == 256 ? ColorMethod.ByLayer : ColorMethod.ByAci, i);
            else return DialogResult.Cancel;
            return DialogResult.OK;
        }
    }

    [Flags]
    public enum PaletteSetStyles { NameEditable = 1, ShowPropertiesMenu = 2, ShowAutoHideButton = 4, ShowCloseButton = 8, Snappable = 16, ShowTabForSingle = 64, UsePaletteNameAsTitleForSingle = 128 }

    public enum StateEventIndex { Hide = 0, Show = 1, ThemeChange = 2 }

    public class PaletteSetStateEventArgs : EventArgs
    {
        public StateEventIndex NewState { get; }
        public PaletteSetStateEventArgs(StateEventIndex state) { NewState = state; }
    }

    public delegate void PaletteSetStateEventHandler(object sender, PaletteSetStateEventArgs e);

    /// <summary>A dockable palette of the host: here a tool window holding one tab per added control.</summary>
    public class PaletteSet
    {
        private readonly Form form;
        private readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };

        public PaletteSet(string name, string cmd, Guid toolID)
        {
            Name = name;
            form = new Form { Text = name, FormBorderStyle = FormBorderStyle.SizableToolWindow, ShowInTaskbar = false };
            form.Controls.Add(tabs);
            form.FormClosing += (s, e) => { if (e.CloseReason == CloseReason.UserClosing) { e.Cancel = true; Visible = false; } };
        }

        public string Name { get; set; }
        public PaletteSetStyles Style { get; set; }
        public System.Drawing.Size Size { get => form.Size; set => form.Size = value; }
        public int Count => tabs.TabPages.Count;
        public event PaletteSetStateEventHandler StateChanged;

        public bool Visible
        {
            get => form.Visible;
            set
            {
                if (value == form.Visible) return;
                if (value) form.Show(); else form.Hide();
                StateChanged?.Invoke(this, new PaletteSetStateEventArgs(value ? StateEventIndex.Show : StateEventIndex.Hide));
            }
        }

        public void Add(string name, Control control)
        {
            var page = new TabPage(name);
            control.Dock = DockStyle.Fill;
            page.Controls.Add(control);
            tabs.TabPages.Add(page);
        }

        public void Remove(int index) => tabs.TabPages.RemoveAt(index);
    }
}

namespace Autodesk.AutoCAD.Customization
{
    /// <summary>The host's menu customization file: the stand-in has no menu, so it lists no partial files.</summary>
    public class CustomizationSection
    {
        public CustomizationSection(string fileName) { }
        public System.Collections.Generic.List<string> PartialCuiFiles { get; } = new System.Collections.Generic.List<string>();
    }
}
