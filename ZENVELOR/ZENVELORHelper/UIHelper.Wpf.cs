using System.Collections.Generic;
using System.Windows;

namespace ZENVELORHelper
{
    /// <summary>
    /// The open WPF windows of the plug-ins, by name: the document handlers enable, disable or
    /// close them all, and the commands open a window only once.
    /// </summary>
    public static partial class UIHelper
    {
        // The registry sits in its own class so UIHelper itself loads without WPF (under Mono).
        static class WpfRegistry
        {
            internal static readonly Dictionary<string, Window> Windows = new Dictionary<string, Window>();
        }

        /// <summary>
        /// The registered windows. Entries stay until replaced or cleared, so the handlers can
        /// close windows while they go through it.
        /// </summary>
        public static Dictionary<string, Window> wpfWindows => WpfRegistry.Windows;

        /// <summary>Registers an open window under its name, replacing an earlier one.</summary>
        public static void AddWPFWindow(Window window, string windowName)
        {
            if (window == null || windowName == null)
                return;
            WpfRegistry.Windows[windowName] = window;
        }

        /// <summary>The open window registered under the name, or null.</summary>
        public static Window GetWPFWindow(string windowName)
        {
            if (windowName != null && WpfRegistry.Windows.TryGetValue(windowName, out var window))
            {
                if (IsOpen(window))
                    return window;
                WpfRegistry.Windows.Remove(windowName);
            }
            return null;
        }

        /// <summary>True when the window registered under the name is still open; with activate it is brought to the front.</summary>
        public static bool IsWPFWindowOpen(string windowName, bool activate = false)
        {
            var window = GetWPFWindow(windowName);
            if (window == null)
                return false;
            if (activate)
            {
                if (window.WindowState == WindowState.Minimized)
                    window.WindowState = WindowState.Normal;
                window.Activate();
            }
            return true;
        }

        // A closed window has no presentation source any more.
        static bool IsOpen(Window window)
        {
            return PresentationSource.FromVisual(window) != null;
        }
    }
}
