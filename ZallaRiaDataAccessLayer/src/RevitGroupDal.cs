/*
 * Stores named groups of element ids in Revit extensible storage. Each group is a DataStorage
 * element carrying a GROUP entity: its Parameter1 field holds the name, and its IntMap field maps
 * a string key to an element id. SelectDSByName, from the base class, finds the storage for a name
 * and also hands back the schema through its ref argument, which the methods then use to read or
 * build the entity. Insert and Update encode each ID into a key that can carry a handle string and
 * a linked-element number, and GetAllDSGroupMemberIds decodes those keys back into ID objects for
 * the select and count methods.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ZallaRia.DataAccessLayer.Wrapper;
using System.Linq;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer;
using BridaNex;
using Group = DrasaVan.DataAccessLayer.Framework.Group;
using Entity = Autodesk.Revit.DB.ExtensibleStorage.Entity;

namespace ZallaRia.DataAccessLayer
{
    class RevitGroupDal : RevitEntityDal, IGroupDal
    {
        #region Private Methods

        /// <summary>
        /// Rebuilds ID objects from the IntMap of a group entity, returning an empty list when the
        /// entity is invalid or the map is empty. The map value always becomes the session element
        /// id, and the key adds detail: 'FG_#&lt;handle&gt;' sets HandleId, and
        /// 'LinkedEntity_#&lt;id&gt;_#&lt;n&gt;' sets NativeObject to n. A plain key such as '123'
        /// yields just the id.
        /// </summary>
        private List<ID> GetAllDSGroupMemberIds(DataStorage groupDS, Schema groupSchema)
        {
            var ids = new List<ID>();

            Entity ent = groupDS.GetEntity(groupSchema);
            if (!ent.IsValid())
            {
                return ids;
            }

            var schemaId = "IntMap";

            var linkIdList = RevitVersionHandler.GetIdMap(schemaId, ent);
            if (linkIdList.HasNoElement())
            {
                return ids;
            }

            foreach (var kvp in linkIdList)
            {
                ID id = WrapEntity.WrapId(RevitVersionHandler.CreateElementId(kvp.Value));

                if (kvp.Key.StartsWith("FG_#"))
                {
                    id.HandleId = kvp.Key.Replace("FG_#", "");
                }
                else if (kvp.Key.StartsWith("LinkedEntity_#"))
                {
                    long nativeObject;
                    // For key 'LinkedEntity_#123_#456' with map value 123, stripping the prefix
                    // built from SerializableId leaves '456'.
                    var linkedKey = kvp.Key.Replace($"LinkedEntity_#{id.SerializableId}_#", "");
                    // Groups named "FG_" wrap the handle key instead, e.g.
                    // "LinkedEntity_#FG_#<handle>_#456".
                    if (kvp.Key.StartsWith("LinkedEntity_#FG_#"))
                    {
                        int prefixLength = "LinkedEntity_#FG_#".Length;
                        int separator = kvp.Key.LastIndexOf("_#");
                        // For 'LinkedEntity_#FG_#abc_#456', the prefix is 18 characters and the
                        // last '_#' comes before '456', so HandleId becomes 'abc' and linkedKey
                        // becomes '456'. Using the last separator keeps a handle that contains
                        // '_#' whole.
                        id.HandleId = kvp.Key.Substring(prefixLength, separator - prefixLength);
                        linkedKey = kvp.Key.Substring(separator + 2);
                    }
                    // A tail that is not a number gives -1, the value the encoders treat as not
                    // linked.
                    if (!long.TryParse(linkedKey, out nativeObject))
                    {
                        nativeObject = -1;
                    }
                    id.NativeObject = nativeObject;
                }

                if (id != null)
                {
                    ids.Add(id);
                }
            }

            return ids;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reports whether a storage element exists for the name. A failure in the lookup is passed
        /// to HandleException and reported as false.
        /// </summary>
        public bool Exist(string groupName)
        {
            try
            {
                Schema schema = null;
                DataStorage ds = base.SelectDSByName("GROUP", groupName, RevitBaseDal.groupSchemaGuid, ref schema);
                return ds != null;
            }
            catch (Exception ex)
            {
                base.HandleException(ex);

            }
            return false;
        }

        /// <summary>
        /// Scans every DataStorage in the document, reads Parameter1 from those carrying a valid
        /// GROUP entity, and collects each matching name once. An exception stops the scan silently
        /// and returns the names gathered so far.
        /// </summary>
        public List<string> GetNamesContain(string str)
        {
            var names = new List<string>();

            try
            {
                var collector = new FilteredElementCollector(document).OfClass(typeof(DataStorage));

                if (collector == null)
                {
                    return null;
                }

                foreach (DataStorage ds in collector)
                {
                    var schema = ds.GetEntity(RevitSchemaHelper.CreateSchema("GROUP", RevitBaseDal.groupSchemaGuid));

                    if (schema.IsValid())
                    {
                        var groupName = schema.Get<string>("Parameter1");
                        if (groupName.ContainsString(str))
                        {
                            if (!names.Contains(groupName))
                            {
                                names.Add(groupName);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return names;
        }

        /// <summary>
        /// Removes the whole storage element, name and members together. A missing group is a
        /// no-op, and exceptions are reported and then rethrown.
        /// </summary>
        public void Delete(string groupName)
        {
            try
            {
                Schema schema = null;
                DataStorage ds = SelectDSByName("GROUP", groupName, RevitBaseDal.groupSchemaGuid, ref schema);

                if (ds != null)
                {
                    document.Delete(ds.Id);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Writes a fresh entity holding only the given ids, so for an existing group the previous
        /// membership is replaced rather than merged. An empty id list returns before anything is
        /// created or changed.
        /// </summary>
        public void Insert(string groupName, List<ID> objids, bool selectable)
        {
            try
            {
                if (objids.HasNoElement())
                {
                    return;
                }

                string schemaName = "GROUP";
                string mapField = "IntMap";

                Schema schema = null;
                DataStorage ds = SelectDSByName(schemaName, groupName, RevitBaseDal.groupSchemaGuid, ref schema);

                if (ds == null)
                {
                    ds = DataStorage.Create(document);
                }

                Entity ent = new Entity(schema);
                ent.Set<string>("Parameter1", groupName);

                var elIdMap = new Dictionary<string, object>();

                foreach (var id in objids)
                {
                    // SessionId must be an ElementId here. The direct cast throws otherwise, and
                    // that exception is reported and rethrown.
                    ElementId elementId = (ElementId)id.SessionId;
                    string key = elementId.ToString();

                    // Key encoding: element 123 gives '123'. In a group whose name starts with
                    // 'FG_', an id with handle 'abc' gives 'FG_#abc'. Either key is then wrapped
                    // as 'LinkedEntity_#<key>_#456' when NativeObject is the long 456. These
                    // formats must match the decoding in GetAllDSGroupMemberIds.
                    if (groupName.StartsWith("FG_") && id.HandleId != null)
                    {
                        key = $"FG_#{id.HandleId}";
                    }

                    var nativeObject = id.NativeObject;
                    if (nativeObject is long)
                    {
                        long linkEntity = (long)nativeObject;
                        if (linkEntity != -1)
                        {
                            key = $"LinkedEntity_#{key}_#{linkEntity}";
                        }

                    }

                    // When several ids produce the same key, only the first is kept.
                    if (!elIdMap.ContainsKey(key))
                    {
                        elIdMap.Add(key, RevitVersionHandler.GetElementIdAsObject(elementId));
                    }
                }

                RevitVersionHandler.SetIdMap(mapField, ent, elIdMap);

                // Setting the entity on the storage element is what persists the map; the entity
                // built above has no effect until this call.
                ds.SetEntity(ent);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Tries every DataStorage element as a group and keeps those for which WrapGroup returns
        /// non-null. Errors are reported, and the groups found so far are returned.
        /// </summary>
        public List<Group> SelectAll()
        {
            var groups = new List<Group>();

            try
            {
                var dataStorages = new FilteredElementCollector(document).OfClass(typeof(DataStorage));

                if (dataStorages != null)
                {
                    var groupSchema = RevitSchemaHelper.CreateSchema("GROUP", RevitBaseDal.groupSchemaGuid);

                    foreach (DataStorage dataStorage in dataStorages)
                    {
                        var group = WrapEntity.WrapGroup(dataStorage, groupSchema);
                        if (group != null)
                        {
                            groups.Add(group);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            return groups;
        }

        public Group SelectByName(string groupName)
        {
            try
            {
                Schema schema = null;
                DataStorage ds = SelectDSByName("GROUP", groupName, RevitBaseDal.groupSchemaGuid, ref schema);
                return WrapEntity.WrapGroup(ds, schema);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            return null;
        }

        /// <summary>
        /// Counts decoded members. An unknown name gives 0 here, while SelectEntityIds gives null
        /// for the same case, and neither method catches exceptions.
        /// </summary>
        public int SelectEntitiesCount(string groupName)
        {
            Schema schema = null;
            DataStorage ds = SelectDSByName("GROUP", groupName, RevitBaseDal.groupSchemaGuid, ref schema);

            if (ds == null)
            {
                return 0;
            }

            return GetAllDSGroupMemberIds(ds, schema).Count;

        }

        public ID[] SelectEntityIds(string groupName)
        {
            Schema schema = null;
            DataStorage ds = SelectDSByName("GROUP", groupName, RevitBaseDal.groupSchemaGuid, ref schema);

            if (ds == null)
            {
                return null;
            }

            return GetAllDSGroupMemberIds(ds, schema).ToArray();
        }
        /// <summary>
        /// Edits an existing group in place: when selectable is true the ids are added, and when
        /// false their keys are removed, so the flag chooses between add and remove. A group that
        /// does not exist is created through Insert with the ids. Exceptions are reported but not
        /// rethrown, unlike Insert and Delete.
        /// </summary>
        public void Update(string groupName, List<ID> newIds, bool selectable)
        {
            try
            {
                var mapName = "IntMap";

                Schema schema = null;
                DataStorage ds = SelectDSByName("GROUP", groupName, RevitBaseDal.groupSchemaGuid, ref schema);

                if (ds == null)
                {
                    Insert(groupName, newIds, false);
                }
                else
                {
                    Entity groupEntity = ds.GetEntity(schema);
                    if (!groupEntity.IsValid())
                    {
                        return;
                    }

                    var elIdMap = RevitVersionHandler.GetIdMap(mapName, groupEntity);

                    foreach (ID currentId in newIds)
                    {
                        // Null ids, and ids whose SessionId is not an ElementId, are skipped
                        // instead of failing the whole update.
                        if (currentId != null)
                        {
                            ElementId elementId = currentId.SessionId as ElementId;

                            if (elementId == null)
                            {
                                continue;
                            }

                            // Keys are built exactly as in Insert, so a removal only matches an
                            // entry written with the same handle and link number.
                            string key = elementId.ToString();

                            if (groupName.StartsWith("FG_") && currentId.HandleId != null)
                            {
                                key = $"FG_#{currentId.HandleId}";
                            }

                            var nativeObject = currentId.NativeObject;
                            if (nativeObject is long)
                            {
                                long linkEntity = (long)nativeObject;
                                if (linkEntity != -1)
                                {
                                    key = $"LinkedEntity_#{key}_#{linkEntity}";
                                }

                            }

                            if (selectable)
                            {
                                if (!elIdMap.ContainsKey(key))
                                {
                                    elIdMap.Add(key, RevitVersionHandler.GetElementIdAsObject(elementId));
                                }
                            }
                            else
                            {
                                if (elIdMap.ContainsKey(key))
                                {
                                    elIdMap.Remove(key);
                                }
                            }
                        }
                    }

                    // The edited map is written back to the entity and then to the storage. An
                    // invalid entity returned earlier without writing anything.
                    RevitVersionHandler.SetIdMap(mapName, groupEntity, elIdMap);

                    ds.SetEntity(groupEntity);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Only the Parameter1 name changes, and the members stay in place. A missing group or an
        /// invalid entity is left alone, and there is no check for an existing group already named
        /// newName.
        /// </summary>
        public void Rename(string oldName, string newName)
        {
            try
            {
                Schema schema = null;
                DataStorage ds = SelectDSByName("GROUP", oldName, RevitBaseDal.groupSchemaGuid, ref schema);

                if (ds == null)
                {
                    return;
                }

                Entity ent = ds.GetEntity(schema);

                if (!ent.IsValid())
                {
                    return;
                }

                ent.Get<string>("Parameter1");
                ent.Set<string>("Parameter1", newName);

                ds.SetEntity(ent);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Concatenates the members of each named group in order, keeping duplicates across groups;
        /// names with no storage contribute no ids. Any exception ends the loop, and the ids
        /// gathered so far are returned.
        /// </summary>
        public List<ID> GetSerializableIds(List<string> groupNames)
        {
            var roomBoundaryIds = new List<ID>();

            try
            {
                foreach (var groupName in groupNames)
                {
                    var ids = SelectEntityIds(groupName);

                    if (ids.HasElement())
                    {
                        roomBoundaryIds.AddRange(ids);
                    }
                }
            }
            catch
            {

            }

            return roomBoundaryIds;
        }

        /// <summary>
        /// Returns the ids in set2 that have no match in set1. set1 is keyed by SerializableId, but
        /// a set2 id whose NativeObject is a long other than -1 is matched by that link number
        /// instead. For example, with set1 ids 10 and 20, an id with SerializableId 30 and
        /// NativeObject 20 counts as present, while one with SerializableId 30 and NativeObject -1
        /// is returned.
        /// </summary>
        public List<ID> GetMissingIds(List<ID> set1, List<ID> set2)
        {
            var newIds = new List<ID>();

            HashSet<long> sourceIdsSet = new HashSet<long>();
            foreach (var id in set1)
            {
                sourceIdsSet.Add(id.SerializableId);
            }

            foreach (var newId in set2)
            {
                long idToCheck = newId.SerializableId;
                var nativeObject = newId.NativeObject;
                if (nativeObject is long)
                {
                    long linkEntity = (long)nativeObject;
                    if (linkEntity != -1)
                    {
                        idToCheck = linkEntity;
                    }
                }
                if (!sourceIdsSet.Contains(idToCheck))
                {
                    newIds.Add(newId);
                }
            }

            return newIds;
        }

        /// <summary>
        /// Selectability and visibility are not kept for these storage-backed groups, so both calls
        /// throw NotSupportedException.
        /// </summary>
        public void MakeSelectable(string name, bool selectable)
        {
            throw new NotSupportedException();
        }
        public void Visible(string name, bool visible)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
