/*
 * Manages named groups of entity ids through a group data-access object: it creates, updates,
 * renames and deletes them, changes visibility, selectability and highlighting, and counts their
 * members. It also derives model coordinates from the EXISTING, PROPOSED and SURROUNDING groups.
 * The constructor gets the DAL from the factory; if that DAL is an IGroupDal, it subscribes to the
 * DAL's error event and passes the DAL to the base as baseDal, and the finalizer unsubscribes.
 * Most methods forward straight to groupDal without a null check, so they require the constructor
 * to have obtained an IGroupDal.
 */
using BridaNex;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
namespace DrasaVan.BusinessLayer
{
    public class GroupBll : EntityBll
    {
        IGroupDal groupDal;

        public GroupBll() : base(true)
        {
            // The as cast yields null when the factory's instance does not implement IGroupDal;
            // then no handler is attached and baseDal keeps whatever the base constructor set.
            groupDal = DataLayerFactory.CreateDalInstance(typeof(Group).Name) as IGroupDal;

            if (groupDal != null)
            {
                groupDal.EntityEvents.DALError += EntityEvents_DALError;
                baseDal = groupDal;
            }
        }

        ~GroupBll()
        {
            if (groupDal != null)
            {
                groupDal.EntityEvents.DALError -= EntityEvents_DALError;
            }
        }

        /// <summary>
        /// Holds the last full group list; GetAll overwrites it on every call and UnHighlightAll
        /// fills it only when it is null.
        /// </summary>
        public List<Group> Groups { get; set; }

        public List<Group> GetAll() => Groups = groupDal.SelectAll();

        public ID[] GetEntities(string name) => groupDal.SelectEntityIds(name);

        public int GetEntitiesCount(string name) => groupDal.SelectEntitiesCount(name);

        public void ChangeVisibility(string name, bool visible) => groupDal.Visible(name, visible);

        public void MakeSelectable(string name, bool selectable) => groupDal.MakeSelectable(name, selectable);

        public void Highlight(string name) => HighLight(groupDal.SelectEntityIds(name));

        public void UnHighlight(string name) => UnHighLight(groupDal.SelectEntityIds(name));

        /// <summary>
        /// A list already cached is reused as is, so groups inserted since the last GetAll are not
        /// visited; each group's member ids are fetched again inside UnHighlight.
        /// </summary>
        public void UnHighlightAll()
        {
            if (Groups == null)
                Groups = groupDal.SelectAll();
            foreach (var group in Groups)
                UnHighlight(group.Name);
        }
        public bool Exist(BridaNex.Helper.GROUPS groupName) => groupDal.Exist(groupName.ToString());

        public bool Exist(string name) => groupDal.Exist(name);

        public List<string> GetNamesContain(string str) => groupDal.GetNamesContain(str);

        /// <summary>
        /// Returns without effect for a blank name, a member list HasNoElement reports as empty, or
        /// a name already present, so Add never overwrites an existing group.
        /// </summary>
        public void Add(string name, List<ID> memberIds, bool selectable = false)
        {
            if (string.IsNullOrWhiteSpace(name) || memberIds.HasNoElement())
                return;

            if (groupDal.Exist(name))
                return;

            groupDal.Insert(name, memberIds, selectable);
        }

        /// <summary>
        /// Unlike Add, there is no existence check here, so the outcome for an unknown name is
        /// decided by the DAL.
        /// </summary>
        public void Update(string name, List<ID> objsid, bool selectable = false)
        {
            if (string.IsNullOrWhiteSpace(name) || objsid.HasNoElement())
                return;

            groupDal.Update(name, objsid, selectable);
        }

        /// <summary>
        /// Only the old name's existence is checked; newName goes to the DAL as given, blank or
        /// already taken.
        /// </summary>
        public void Rename(string oldName, string newName)
        {
            if (!groupDal.Exist(oldName))
                return;

            groupDal.Rename(oldName, newName);
        }

        public void Delete(string name)
        {
            if (!groupDal.Exist(name))
                return;

            groupDal.Delete(name);
        }

        /// <summary>
        /// The minimum is taken per axis over every entity's sample point, so X, Y and Z can come
        /// from different entities: samples (5,2,9) and (3,8,1) give (3,2,1). The result is null
        /// when no entity in the three groups yields a point.
        /// </summary>
        public override Point3D GetModelMinCoordinate()
        {
            List<Group> groups = GetAll();
            //Min value must be calculated in all layers only
            double mx = double.MaxValue;
            double my = double.MaxValue;
            double mz = double.MaxValue;
            foreach (var group in groups)
            {
                if (group.Name == BridaNex.Helper.GROUPS.EXISTING.ToString() || group.Name == BridaNex.Helper.GROUPS.PROPOSED.ToString() || group.Name == BridaNex.Helper.GROUPS.SURROUNDING.ToString())
                {
                    //Get all entities in this group
                    ID[] entityIds = GetEntities(group.Name);
                    if (entityIds == null || entityIds.Length <= 0)
                        continue;

                    for (int i = 0; i < entityIds.Length; i++)
                    {
                        Point3D point = GetEntitySampleCoordinate(entityIds[i]);
                        if (point == null)
                            continue;

                        mx = Math.Min(mx, point.X);
                        my = Math.Min(my, point.Y);
                        mz = Math.Min(mz, point.Z);
                    }
                }
            }
            if (mx == double.MaxValue || my == double.MaxValue || mz == double.MaxValue)
                return null;
            return new Point3D(mx, my, mz);
        }

        /// <summary>
        /// Returns the first non-null sample point, following the order in which SelectAll lists
        /// groups and GetEntities lists ids.
        /// </summary>
        public override Point3D GetModelSampleCoordinate()
        {
            List<Group> groups = GetAll();
            foreach (var group in groups)
            {
                if (group.Name == BridaNex.Helper.GROUPS.EXISTING.ToString() || group.Name == BridaNex.Helper.GROUPS.PROPOSED.ToString() || group.Name == BridaNex.Helper.GROUPS.SURROUNDING.ToString())
                {
                    //Get all entities in this group
                    ID[] entityIds = GetEntities(group.Name);
                    if (entityIds == null || entityIds.Length <= 0)
                        continue;

                    for (int i = 0; i < entityIds.Length; i++)
                    {
                        Point3D point = GetEntitySampleCoordinate(entityIds[i]);
                        if (point != null)
                            return point;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The DAL decides which window ids are absent from the ids stored for the given groups;
        /// each missing window is logged by unique id and room name, and the count is returned.
        /// </summary>
        public int GetMissingWindowsCount(List<BridaNex.Helper.GROUPS> groupsToCheck, Dictionary<string, Window> windowsById)
        {
            if (groupsToCheck.HasNoElement() || windowsById.HasNoElement())
                return 0;

            var groupNames = groupsToCheck.Select(g => g.ToString()).ToList();
            var groupsFoundWindowIds = groupDal.GetSerializableIds(groupNames);
            var windowsIds = windowsById.Select(kvp => kvp.Value.Id).ToList();

            //Get Ids of windows that do not exist in any of the above exclusive groups 
            var missingIds = groupDal.GetMissingIds(groupsFoundWindowIds, windowsIds);
            if (missingIds.Count > 0)
            {
                int j = 0;
                string msg = "";
                foreach (var kvp in windowsById)
                {
                    ID id = kvp.Value.Id;
                    if (missingIds.Contains(id))
                    {
                        Window win = kvp.Value;
                        msg += win.UniqueId + " of Room " + win.RoomName + ", ";
                        // j counts windows on the current log line and is reset after reaching 4,
                        // so a newline follows every fourth window.
                        if (++j > 3)
                        {
                            j = 0;
                            msg += "\n";
                        }
                    }
                }
                if (!string.IsNullOrWhiteSpace(msg))
                {
                    BridaNex.Helper.Logger.Log("The below windows are not added to any Group\n" + msg);
                }
            }
            return missingIds.Count;
        }
    }
}
