// Stand-in for the Revit host's ControlledApplication and document events (Autodesk.Revit.ApplicationServices, Autodesk.Revit.DB.Events).
using System;

namespace Autodesk.Revit.DB.Events
{
    public class RevitAPIEventArgs : EventArgs { }
    public class DocumentClosingEventArgs : RevitAPIEventArgs
    {
        public Document Document { get; }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Events;

    /// <summary>The host session as an add-in sees it at start-up.</summary>
    public class ControlledApplication
    {
        readonly Application app;
        public ControlledApplication(Application application) { app = application; }
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;
    }
}
