/*
 * Queues two operations through EventHandlerObject on a host document built from a text model with
 * one level at elevation 0. Nothing runs until UIApplication.RaiseIdling. On that idle turn, the
 * operation that throws leaves no level behind, while the next queued operation still runs and
 * adds its level.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DrasaVan.DataAccessLayer;
using SelreVel.Events;
using Xunit;

namespace SelreVel.Tests
{
    // The plug-in's modeless dialogs hand their model work to RevitEventWrapper, which the host runs on
    // its next idle turn, each operation in its own transaction.
    public class EventWrapperTests
    {
        [Fact]
        public void QueuedOperationsRunOnTheIdleTurn_AFailingOneIsRolledBack()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            // The host reads this text file as the model: a title line and Level 1 at elevation 0.
            File.WriteAllLines(file, new[] { "Document title=\"t.rvt\"", "Level 1 name=\"L1\" elevation=0" });
            var uiApp = new UIApplication(new Application());
            var doc = uiApp.OpenAndActivateDocument(file).Document;
            (DataLayerFactory.CreateDalInstance("Entity") as IDALBase).SetApplicationObject(new ExternalCommandData(uiApp));
            Func<double[]> levels = () => new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().Select(l => l.Elevation).OrderBy(e => e).ToArray();

            var handler = new EventHandlerObject();
            // The level at 3 is created and then discarded when the exception is thrown.
            handler.Raise(() => { Level.Create(doc, 3); throw new InvalidOperationException(); }, true);
            handler.Raise(() => Level.Create(doc, 6), true);
            // Before the idle turn, neither queued operation has run.
            Assert.Equal(new[] { 0d }, levels());

            uiApp.RaiseIdling();
            // Level 6 survives even though the operation queued before it failed.
            Assert.Equal(new[] { 0d, 6d }, levels());
        }
    }
}
