/*
 * Contract for loading, storing and computing on Window entities: query overloads select by
 * command text, group id, IDs or a building, floor and window id triple, alongside insert, delete,
 * update, reload and result writing. Many members take an optional IConnectionDal that defaults to
 * null, so callers may omit the connection, and loadTexts defaults to false.
 */
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer.Framework;
using System.Collections.Generic;

namespace DrasaVan.DataAccessLayer
{
    public interface IWindowDal : IDALBase
    {
        Window SelectWindowFromCommand(string msg, bool loadTexts = false);

        List<Window> SelectWindowsFromCommand(string msg, bool loadTexts = false);

        List<Window> SelectAll();

        /// <summary>
        /// A single string argument resolves to this group-id overload, not the three-string
        /// building, floor and window form.
        /// </summary>
        List<Window> SelectBy(string groupId);

        List<Window> SelectBy(ID[] ids, bool loadTexts);

        List<Window> SelectWindowsBy(string buildingId, string floorId, string winId, IConnectionDal conn = null);

        HashSet<string> SelectNamesBy(string buildingId, string floorId, string winId);

        Window SelectBy(ID id, IConnectionDal conn = null);

        Window SelectBy(string buildingId, string floorId, string winId, IConnectionDal conn = null);

        Window SelectLucky();

        ID[] GetPreSelected();

        bool Insert(Window w, IConnectionDal conn = null);

        bool Delete(Window w, IConnectionDal conn = null);

        void Update(Window win, IConnectionDal conn = null);

        /// <summary>
        /// Only the list form takes a flag for notifying entity updates; the single-window form has
        /// none.
        /// </summary>
        void WriteResults(List<Window> wins, CalculationType calcType, Regulations regulation, bool notifyEntityUpdated);

        void WriteResult(Window win, CalculationType calcType, Regulations regulation);

        double GetBelowArea(Window w, double z, Point3D shift);

        bool GetBelowUpperCenter(Window w, double z);

        void CalcMinBoundingBox(List<Window> wins);

        List<ID> InsertWindowGlazingFaces(Window w, double wph);

        Window Reload(Window win);

        List<Window> Reload(List<Window> wins);

        bool SpinWindows(List<Window> wins);

    }
}
