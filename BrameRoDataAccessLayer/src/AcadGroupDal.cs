/*
 * Reads and edits the named groups of the current drawing for the IGroupDal interface. Most
 * methods open the named-objects dictionary and then its ACAD_GROUP entry inside a transaction.
 * Delete, Insert and Rename go straight to GroupDictionaryId instead. Every editing method takes a
 * document lock, and all except Visible also commit a transaction, so an early return or an
 * exception before Commit leaves the drawing unchanged. Group names come in as strings, and entity
 * references come in as framework ID objects whose SessionId must hold an ObjectId. Reads and the
 * visibility and selectability setters swallow or report errors and return empty, null or false
 * results, while Delete, Insert, Update and Rename rethrow to the caller.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using BridaNex;
using System;
using System.Collections.Generic;
using System.Linq;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;

namespace BrameRo.DataAccessLayer
{
    internal class AcadGroupDal : AcadBaseDal, IGroupDal
    {
        #region IGroupDal Members
        /// <summary>
        /// Returns the wrapped group for name. Any failure on the way, such as the dictionary
        /// indexer throwing for an unknown key, is swallowed and leaves group null before it is
        /// wrapped.
        /// </summary>
        public DrasaVan.DataAccessLayer.Framework.Group SelectByName(string name)
        {
            Autodesk.AutoCAD.DatabaseServices.Group group = null;
            try
            {
                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    DBDictionary groupDict = trans.GetObject(acCurDb.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                    // The ACAD_GROUP entry of the named-objects dictionary points at the group
                    // dictionary, so each lookup needs two GetObject calls before the group itself
                    // can be opened.
                    groupDict = trans.GetObject(groupDict[Helper.ACADNAMEDDICTIONARY.ACAD_GROUP.ToString()], OpenMode.ForRead) as DBDictionary;
                    group = trans.GetObject(groupDict[name], OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Group;
                }
            }
            catch (Exception) { }
            return Wrapper.WrapGroup(group);
        }

        public DrasaVan.DataAccessLayer.Framework.ID[] SelectEntityIds(string name)
        {
            // A name that resolves to no group gives an empty array rather than null, so callers
            // can loop over the result without a check.
            Autodesk.AutoCAD.DatabaseServices.Group group = SelectGroupByName(name);
            if (group == null)
                return new DrasaVan.DataAccessLayer.Framework.ID[0];
            return Wrapper.WrapId(group.GetAllEntityIds());
        }
       
        /// <summary>
        /// The count comes straight from the group, and an unknown name counts as 0.
        /// </summary>
        public int SelectEntitiesCount(string name)
        {
            Autodesk.AutoCAD.DatabaseServices.Group group = SelectGroupByName(name);
            if (group != null)
                return group.NumEntities;
            return 0;
        }
        
        public List<DrasaVan.DataAccessLayer.Framework.Group> SelectAll()
        {
            Autodesk.AutoCAD.DatabaseServices.Group group;
            List<DrasaVan.DataAccessLayer.Framework.Group> list = new List<DrasaVan.DataAccessLayer.Framework.Group>();
            try
            {
                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    DBDictionary groupDict = trans.GetObject(acCurDb.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                    groupDict = trans.GetObject(groupDict[Helper.ACADNAMEDDICTIONARY.ACAD_GROUP.ToString()], OpenMode.ForRead) as DBDictionary;
                    // If opening or reading any entry throws, the scan stops and the groups
                    // gathered so far are returned, since the catch below is empty.
                    foreach (DBDictionaryEntry entry in groupDict)
                    {
                        group = trans.GetObject(entry.Value, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Group;
                        // Anonymous groups, whose names start with "*", are left out: "*A3" is
                        // skipped while "Window1" is kept.
                        if(group.Name.Substring(0, 1) != "*")
                            list.Add(Wrapper.WrapGroup(group));
                    }
                }
            }
            catch (Exception) { }
            return list;
        }

        /// <summary>
        /// The group is made visible before selectable is applied, so it ends up shown whatever its
        /// earlier visibility was. An unknown name or any other failure goes to OnErrorOccured, and
        /// nothing is committed.
        /// </summary>
        public void MakeSelectable(string name, bool selectable)
        {
            try
            {
                using (DocumentLock documentLocker = acCurDoc.LockDocument())
                {
                    using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                    {
                        DBDictionary groupDict = trans.GetObject(acCurDb.NamedObjectsDictionaryId, OpenMode.ForWrite) as DBDictionary;
                        groupDict = trans.GetObject(groupDict[Helper.ACADNAMEDDICTIONARY.ACAD_GROUP.ToString()], OpenMode.ForWrite) as DBDictionary;
                        Autodesk.AutoCAD.DatabaseServices.Group group = trans.GetObject(groupDict[name], OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Group;
                        group.SetVisibility(true);
                        group.Selectable = selectable;
                        trans.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
            }
        }

        public void Visible(string name, bool visible)
        {
            try
            {
                using (DocumentLock documentLocker = acCurDoc.LockDocument())
                {
                    // If no group is found, the call on the null result throws, and the exception
                    // is passed to OnErrorOccured.
                    Autodesk.AutoCAD.DatabaseServices.Group group = SelectGroupByName(name);
                    group.SetVisibility(visible);
                }
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
            }
        }

        /// <summary>
        /// Callers must tell null, meaning an error that was already reported, from an empty list,
        /// meaning no name matched.
        /// </summary>
        public List<string> GetNamesContain(string str)
        {
            List<string> result = new List<string>();
            try
            {
                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                   DBDictionary groupDict =  trans.GetObject(acCurDb.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                   groupDict = trans.GetObject(groupDict[Helper.ACADNAMEDDICTIONARY.ACAD_GROUP.ToString()], OpenMode.ForRead) as  DBDictionary;

                    using (DbDictionaryEnumerator entries = groupDict.GetEnumerator())
                    {
                        while (entries.MoveNext())
                        {
                            // The match is a case-sensitive substring test on the dictionary keys,
                            // so "Win" finds "Window1" but not "window1". An empty str matches
                            // every key, anonymous names included.
                            if (entries.Key.Contains(str))
                                result.Add(entries.Key);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
                return null;
            }
            return result;
        }

        public bool Exist(string name)
        {
            try
            {
                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    DBDictionary groupDict = trans.GetObject(acCurDb.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                    groupDict = trans.GetObject(groupDict[Helper.ACADNAMEDDICTIONARY.ACAD_GROUP.ToString()], OpenMode.ForRead) as DBDictionary;
                    using (DbDictionaryEnumerator entries = groupDict.GetEnumerator())
                    {
                        while (entries.MoveNext())
                        {
                            // The key comparison is ordinal and ignores case, so "WINDOW1" finds
                            // "Window1". A failure is reported and then treated as not found.
                            if (entries.Key.Equals(name, StringComparison.OrdinalIgnoreCase))
                                return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
                return false;
            }
            return false;
        }

        public void Delete(string name)
        {
            try
            {
                using (DocumentLock documentLocker = acCurDoc.LockDocument())
                {
                    using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                    {
                        DBDictionary acGrpDict = trans.GetObject(acCurDb.GroupDictionaryId, OpenMode.ForWrite) as DBDictionary;
                        // For an unknown name, the method returns before Commit, so the disposed
                        // transaction changes nothing.
                        if (!acGrpDict.Contains(name))
                            return;
                        Autodesk.AutoCAD.DatabaseServices.Group group = trans.GetObject(acGrpDict.GetAt(name), OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Group;
                        // Clear empties the group's member list before its dictionary entry is
                        // removed, and the member entities stay in the drawing.
                        group.Clear();
                        acGrpDict.Remove(name);
                        trans.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Creates a new group and fills it with objsid. Each ID's SessionId must unbox to an
        /// ObjectId; otherwise the cast throws, and the transaction is discarded without a group.
        /// </summary>
        public void Insert(string name, List<DrasaVan.DataAccessLayer.Framework.ID> objsid, bool selectable)
        {
            try
            {
                using (DocumentLock documentLocker = acCurDoc.LockDocument())
                {
                    using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                    {
                        DBDictionary acGrpDict = trans.GetObject(this.acCurDb.GroupDictionaryId, OpenMode.ForRead) as DBDictionary;
                        // An invalid name makes ValidateSymbolName throw, and a duplicate name
                        // throws on the next line. Both happen before anything is written.
                        SymbolUtilityServices.ValidateSymbolName(name, false);
                        if (acGrpDict.Contains(name))
                            throw new Exception("Group with same name exist.");
                        Autodesk.AutoCAD.DatabaseServices.Group group = new Autodesk.AutoCAD.DatabaseServices.Group(name, selectable);
                        // The dictionary was opened for read for the checks above, so it must be
                        // upgraded before SetAt can add the entry. AddNewlyCreatedDBObject then
                        // hands the new group to the transaction.
                        acGrpDict.UpgradeOpen();
                        acGrpDict.SetAt(name, group);
                        trans.AddNewlyCreatedDBObject(group, true);
                        BlockTable acBlkTbl = trans.GetObject(this.acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord acBlkTblRec = trans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                        ObjectIdCollection ids = new ObjectIdCollection();
                        objsid.ForEach(id => { ids.Add((ObjectId)id.SessionId); });
                        // The ids go in at index 0 of the newly created, still empty group, in
                        // objsid order.
                        group.InsertAt(0, ids);

                        trans.Commit();
                    }
                }
            }
            catch (System.Exception ex) { throw ex; }
        }

        /// <summary>
        /// Merges rather than replaces: an existing group only gains ids it lacks and keeps all its
        /// current members. The selectable flag is used only when a new group is created.
        /// </summary>
        public void Update(string name, List<DrasaVan.DataAccessLayer.Framework.ID> objsid, bool selectable)
        {
            try
            {
                using (DocumentLock documentLocker = acCurDoc.LockDocument())
                {
                    using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                    {
                        DBDictionary acGrpDict = trans.GetObject(acCurDb.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                        acGrpDict = trans.GetObject(acGrpDict[Helper.ACADNAMEDDICTIONARY.ACAD_GROUP.ToString()], OpenMode.ForRead) as DBDictionary;
                        Autodesk.AutoCAD.DatabaseServices.Group group = null;
                        if (acGrpDict.Contains(name))
                        {
                            group = trans.GetObject(acGrpDict.GetAt(name), OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Group;
                            var current = new HashSet<ObjectId>(group.GetAllEntityIds());
                            List<ObjectId> objIds = new List<ObjectId>();
                            objsid.ForEach(id => { objIds.Add((ObjectId)id.SessionId); });
                            // Removes duplicates from the incoming ids so each one is appended at
                            // most once. For example, a group holding A and B, given objsid B, C,
                            // C, appends only C.
                            objIds = new HashSet<ObjectId>(objIds).ToList();
                            foreach (ObjectId id in objIds)
                            {
                                if (!current.Contains(id))
                                    group.Append(id);
                            }
                        }
                        else
                        {
                            // When the name is absent, the group is created from all of objsid
                            // with Append, and no duplicate filtering is done.
                            ObjectIdCollection ids = new ObjectIdCollection();
                            acGrpDict.UpgradeOpen();
                            using (group = new Autodesk.AutoCAD.DatabaseServices.Group(name, selectable))
                            {
                                objsid.ForEach(id => { ids.Add((ObjectId)id.SessionId); });
                                group.Append(ids);
                                acGrpDict.SetAt(name, group);
                                trans.AddNewlyCreatedDBObject(group, true);
                            }
                        }

                        trans.Commit();
                    }
                }
            }
            catch (Exception ex) { throw ex; }
        }
        #endregion

        #region Functions
        /// <summary>
        /// Concatenates the member ids of each named group in list order. Unknown names add
        /// nothing, an id in two groups appears twice, and an exception ends the loop with the ids
        /// collected so far.
        /// </summary>
        public List<DrasaVan.DataAccessLayer.Framework.ID> GetSerializableIds(List<string> groupNames)
        {
            var ids = new List<DrasaVan.DataAccessLayer.Framework.ID>();
            try
            {
                foreach (var groupName in groupNames)
                {
                    var groupIds = SelectEntityIds(groupName); 
                    if (groupIds.HasElement())
                        ids.AddRange(groupIds);
                }
            }
            catch { }
            return ids;
        }

        /// <summary>
        /// Returns the entries of set2 whose HandleId does not occur in set1, in set2 order, with
        /// duplicates kept. Handles are compared as exact case-sensitive strings: set1 handles 1A
        /// and 2B with set2 handles 2B and 3C gives only the 3C entry.
        /// </summary>
        public List<DrasaVan.DataAccessLayer.Framework.ID> GetMissingIds(List<DrasaVan.DataAccessLayer.Framework.ID> set1, List<DrasaVan.DataAccessLayer.Framework.ID> set2)
        {
            var _missingIds = new List<DrasaVan.DataAccessLayer.Framework.ID>();

            var set1H = new HashSet<string>();
            foreach (var id in set1)
            {
                set1H.Add(id.HandleId);
            }

            foreach (var id in set2)
            {
                if (!set1H.Contains(id.HandleId))
                    _missingIds.Add(id);
            }
            return _missingIds;
        }
        #endregion
    
        public void Rename(string oldName, string newName)
        {
            try
            {
                using (DocumentLock documentLocker = acCurDoc.LockDocument())
                {
                    using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                    {
                        DBDictionary acGrpDict = trans.GetObject(acCurDb.GroupDictionaryId, OpenMode.ForWrite) as DBDictionary;
                        // An unknown oldName returns without Commit, so nothing changes.
                        if (!acGrpDict.Contains(oldName))
                            return;
                        // newName is checked before the group is opened for write, so an invalid
                        // name throws and the group keeps its old name.
                        SymbolUtilityServices.ValidateSymbolName(newName, false);
                        Autodesk.AutoCAD.DatabaseServices.Group group = trans.GetObject(acGrpDict.GetAt(oldName), OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Group;
                        group.Name = newName;
                        trans.Commit();
                    }
                }
            }
            catch (Exception ex) { throw ex; }
        }
    }
}
