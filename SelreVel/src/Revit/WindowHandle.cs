using System;
using System.Windows.Forms;

namespace SelreVel.Revit
{
    /// <summary>
    /// A wrapper to pass the Revit Window as a form parent
    /// </summary>
    class WindowHandle : IWin32Window
    {
        IntPtr _hwnd;

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowHandle"/> class.
        /// </summary>
        /// <param name="h">The handle of the Revit App.</param>
        public WindowHandle(IntPtr h)
        {
            // The handle is stored as given; it is not checked to be non-zero or a live window.
            _hwnd = h;
        }

        /// <summary>
        /// Gets the handle to the window represented by the implementer.
        /// </summary>
        /// <returns>A handle to the window represented by the implementer.</returns>
        public IntPtr Handle
        {
            get { return _hwnd; }
        }
    }
}
