/*
 * Keeps, for each instance id, a list of level ids in Revit extensible storage. Each instance gets
 * its own DataStorage element, named with the "PlanViews" prefix plus the id. That element holds
 * one entity with the prefixed name and the level-id list. Insert and the readers all locate
 * elements through GetPlanViewDS, which finds a DataStorage by name and can create one when it is
 * missing. The two elevation lookups turn the stored ids into Level elements and pick the level
 * whose elevation band contains a given height. Insert and Delete change the document, so they run
 * inside an open Revit transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;

using DrasaVan.DataAccessLayer;
using BridaNex;
using static BridaNex.Helper;

namespace ZallaRia.DataAccessLayer
{
    class RevitPlanViewDal : RevitBaseDal, IPlanViewDal
    {
        /// <summary>
        /// Every storage element this class manages is named with this prefix.
        /// GetAllPlanViewInstances filters on it and strips it again from the returned keys.
        /// </summary>
        private readonly string prefix = "PlanViews";

        #region Get Planview data storage (DS) : SelectPlanViewDS, CreatePlanViewDS

        /// <summary>
        /// Returns the first DataStorage whose non-blank name matches case-insensitively, or null.
        /// Any exception also yields null, so a failed lookup looks like a missing element.
        /// </summary>
        private DataStorage SelectPlanViewDS(string parameter1Name, ref Schema linkedModelSchema)
        {
            DataStorage dataStorage = null;
            try
            {
                // The schema goes back to the caller through the ref parameter, even when no
                // storage is found. Callers pass null and reuse what comes back.
                if (linkedModelSchema == null)
                    linkedModelSchema = RevitSchemaHelper.CreatePlanViewSchema(planViewSchemaGuid, planViewFieldId);
                FilteredElementCollector collector = new FilteredElementCollector(document).OfClass(typeof(DataStorage));
                if (collector == null)
                    return null;

                foreach (DataStorage ds in collector)
                {
                    if (!string.IsNullOrWhiteSpace(ds.Name))
                        if (ds.Name.Equals(parameter1Name, StringComparison.OrdinalIgnoreCase))
                        {
                            dataStorage = ds;
                            break;
                        }
                }
            }
            catch (Exception)
            {
                // Because of this, GetPlanViewDS with createIfMissing set creates a new element
                // when the lookup fails with an error.
                dataStorage = null;
            }
            return dataStorage;
        }

        /// <summary>
        /// Creates an empty, named DataStorage. Insert attaches the entity to it afterwards.
        /// </summary>
        private DataStorage CreatePlanViewDS(string instanceId, Schema planViewSchema)
        {
            try
            {
                DataStorage dataStorage = DataStorage.Create(document);
                dataStorage.Name = instanceId;
                return dataStorage;
            }
            catch (Exception ex)
            {
                HandleException(ex, false, OperationMode.Silent);
                throw ex;
            }
        }

        #endregion

        /// <summary>
        /// Builds a map from the unprefixed instance id to its level ids. The id is read from the
        /// entity's "Parameter1" field, not from the element name. Storages without a level list
        /// are skipped, and a repeated id keeps the last one read.
        /// </summary>
        public Dictionary<string, List<string>> GetAllPlanViewInstances()
        {
            try
            {
                var dictionaryPlanViewInstances = new Dictionary<string, List<string>>();
                FilteredElementCollector collector = new FilteredElementCollector(document).OfClass(typeof(DataStorage));
                if (collector == null)
                    return null;
                Schema linkedModelSchema = Schema.Lookup(planViewSchemaGuid);
                foreach (DataStorage dataStorage in collector.Cast<DataStorage>())
                {
                    // The prefix test is case-insensitive, like the name match in
                    // SelectPlanViewDS.
                    if (dataStorage.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    {
                        Entity entity = dataStorage.GetEntity(linkedModelSchema);
                        if (entity.IsValid())
                        {
                            string instanceId = entity.Get<string>("Parameter1");
                            IList<string> levelIds = entity.Get<IList<string>>(planViewFieldId);
                            if (levelIds != null)
                                dictionaryPlanViewInstances[instanceId.Replace(prefix,"")] = new List<string>(levelIds);
                        }
                    }
                }
                return dictionaryPlanViewInstances;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Get or Create Planview data storage
        /// </summary>
        /// <param name="instanceId"></param>
        /// <param name="planViewSchema"></param>
        /// <param name="createIfMissing"></param>
        /// <returns></returns>
        public DataStorage GetPlanViewDS(string instanceId, bool createIfMissing, ref Schema planViewSchema)
        {
            try
            {
                // This call also fills planViewSchema, which callers need to read or build the
                // entity.
                DataStorage dataStorage = SelectPlanViewDS(instanceId, ref planViewSchema);

                // With createIfMissing false, an absent storage comes back as null.
                if (dataStorage == null && createIfMissing)
                {
                    dataStorage = CreatePlanViewDS(instanceId, planViewSchema);
                }
                return dataStorage;
            }
            catch (Exception)
            {

                throw;
            }

        }

        /// <summary>
        /// Insert or update the given instance ids with selected levels and update the ds
        /// </summary>
        /// <param name="instanceIds"></param>
        /// <param name="levelIds"></param>
        public void Insert(List<string> instanceIds, List<string> levelIds)
        {
            try
            {
                Schema planViewSchema = null;
                // Each id gets its own storage element, and all of them receive the same levelIds
                // list.
                foreach (string instanceId in instanceIds)
                {
                    // The element name and the Parameter1 field both carry the prefixed id.
                    string instanceIdWithPrefix = prefix + instanceId;
                    DataStorage dataStorage = GetPlanViewDS(instanceIdWithPrefix, true, ref planViewSchema);
                    // SetEntity replaces any entity of this schema already on the element. When
                    // levelIds is null, the previously stored level list is therefore not kept.
                    Entity entity = new Entity(planViewSchema);
                    entity.Set<string>("Parameter1", instanceIdWithPrefix);
                    if (levelIds != null)
                    {
                        entity.Set<IList<string>>(planViewFieldId, levelIds);
                    }
                    dataStorage.SetEntity(entity);
                }
            }
            catch
            {
                throw;
            }
        }



        public List<string> GetLevelIdsForInstance(string instanceId)
        {
            // Starting with an empty list means that a missing storage, an invalid entity or a
            // logged error all return an empty list.
            IList<string> dataList = new List<string>();
            try
            {
                string instanceIdWithPrefix = prefix + instanceId;
                Schema planViewSchema = null;
                DataStorage dataStorage = GetPlanViewDS(instanceIdWithPrefix, false, ref planViewSchema);

                if (dataStorage != null)
                {
                    Entity entity = dataStorage.GetEntity(planViewSchema);
                    if (entity.IsValid())
                    {
                        dataList = entity.Get<IList<string>>(planViewFieldId);
                        if (dataList == null)
                        {
                            dataList = new List<string>();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Error on SelectByInstance", LogCategory.Error);
            }
            return (List<string>)dataList;
        }


        /// <summary>
        /// Returns the name of the level whose band contains the elevation, or an empty string.
        /// Levels are used in stored order, not sorted, so the bands assume ascending elevations.
        /// Example with L1 at 0, L2 at 10 and L3 at 20: 5 gives L1, 25 gives L3, -0.5 gives L1
        /// through the first-level tolerance, and -3 gives "".
        /// </summary>
        public string GetPlanViewNameForInstance(string instanceId, double elevationInFeet)
        {
            string planViewName = string.Empty;
            List<string> levelIds = this.GetLevelIdsForInstance(instanceId);
            if (levelIds.Count > 0)
            {
                List<Level> levels = new List<Level>();
                foreach (string levelId in levelIds)
                {
                    long v;
                    // Ids that fail to parse, or that do not resolve to a Level, are dropped
                    // silently.
                    if (long.TryParse(levelId, out v))
                    {
                        ElementId eVarId = RevitVersionHandler.CreateElementId(v);
                        if (document.GetElement(eVarId) is Level lvl)
                        {
                            levels.Add(lvl);
                        }
                    }
                }


                for (int i = 0; i < levels.Count; i++)
                {
                    Level currlevel = levels[i];

                    // handle first level
                    if (i == 0 && elevationInFeet < currlevel.ProjectElevation)
                    {
                        // Elevations up to one foot below the lowest level still map to that
                        // level. For example, with the lowest level at 0, the value 0 - (-0.5) =
                        // 0.5 passes.
                        if ((currlevel.ProjectElevation - elevationInFeet) <= 1) // Currently hardcoded for 1foot
                        {
                            planViewName = currlevel.Name;
                            break;
                        }
                    }

                    // handle last level
                    if (i == levels.Count - 1)
                    {
                        // The top level has no upper bound, so any elevation at or above it
                        // selects it.
                        if (elevationInFeet >= currlevel.ProjectElevation)
                        {
                            planViewName = currlevel.Name;
                        }
                        break;
                    }

                    Level nextLevel = levels[i + 1];
                    // A level covers the band from its own elevation up to, but not including, the
                    // next level's elevation.
                    if (currlevel.ProjectElevation <= elevationInFeet && nextLevel.ProjectElevation > elevationInFeet)
                    {
                        planViewName = currlevel.Name;
                        break;
                    }
                }
            }
            return planViewName;
        }


        /// <summary>
        /// Uses the same band rule as GetPlanViewNameForInstance but returns the level's ElementId
        /// as a string. It has no one-foot tolerance below the first level, so heights below it
        /// return "". The result variable keeps the name planViewName even though it holds an id.
        /// </summary>
        public string GetPlanViewIdForInstance(string instanceId, double elevationInFeet)
        {
            string planViewName = string.Empty;
            List<string> levelIds = this.GetLevelIdsForInstance(instanceId);
            if (levelIds.Count > 0)
            {
                List<Level> levels = new List<Level>();
                foreach (string levelId in levelIds)
                {
                    long v;
                    // Here TryParse only filters out non-numeric ids; the element id is built from
                    // the original string.
                    if (long.TryParse(levelId, out v))
                    {
                        ElementId eVarId = RevitVersionHandler.CreateElementId(levelId);
                        if (document.GetElement(eVarId) is Level lvl)
                        {
                            levels.Add(lvl);
                        }
                    }
                }

                for (int i = 0; i < levels.Count; i++)
                {
                    Level currlevel = levels[i];

                    // handle last level
                    if (i == levels.Count - 1)
                    {
                        // The top level is open-ended: an elevation at or above it returns its id.
                        if (elevationInFeet >= currlevel.ProjectElevation)
                        {
                            planViewName = currlevel.Id.ToString();
                        }
                        break;
                    }

                    Level nextLevel = levels[i + 1];
                    if (currlevel.ProjectElevation <= elevationInFeet && nextLevel.ProjectElevation > elevationInFeet)
                    {
                        planViewName = currlevel.Id.ToString();
                        break;
                    }
                }
            }
            return planViewName;
        }


        /// <summary>
        /// The lookup never creates an element, so deleting an unknown id does nothing. Errors are
        /// handled silently and not rethrown.
        /// </summary>
        public void Delete(string instanceId)
        {
            try
            {
                Schema planViewSchema = null;
                var instanceIdWithPrefix = prefix + instanceId;
                DataStorage dataStorage = SelectPlanViewDS(instanceIdWithPrefix, ref planViewSchema);
                if (planViewSchema != null && dataStorage != null)
                    document.Delete(dataStorage.Id);
            }
            catch (Exception ex)
            {
                HandleException(ex, false, OperationMode.Silent);
            }
        }


    }
}
