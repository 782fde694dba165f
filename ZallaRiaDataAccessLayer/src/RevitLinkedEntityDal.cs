/*
 * Keeps per-linked-model data in Revit DataStorage elements. Each storage is named with a linked
 * model element id and holds one entity of the linked-model schema, whose "Parameter1" repeats
 * that id. Lookups find the storage by a case-insensitive name match and build the schema when the
 * caller passes none. The update, delete and append methods fetch the storage, creating it if
 * needed, then read the list field the caller names and edit it in memory. They then write the
 * list back onto the entity and store the entity on the storage again. List items are matched by
 * parsing their own "Parameter1" as a long; the get methods return null on failure, while the
 * write methods rethrow.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ZallaRia.DataAccessLayer
{
    class RevitLinkedEntityDal
    {
        #region Constructor

        public RevitLinkedEntityDal()
        {
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Returns the first DataStorage in the shared document whose Name equals parameter1Name,
        /// ignoring case, or null. When linkedModelSchema is null it is built here and handed back
        /// by ref, so callers can read the entity with the same schema. On an exception the result
        /// is null, but the schema may already have been set.
        /// </summary>
        private DataStorage SelectLinkedModelDS(string parameter1Name, ref Schema linkedModelSchema)
        {
            DataStorage linkedStorage = null;

            try
            {
                // Callers pass a fresh null schema on each call, so the schema is built again for
                // every top-level operation.
                if (linkedModelSchema == null)
                {
                    linkedModelSchema = RevitSchemaHelper.CreateLinkedModelSchema(
                        RevitBaseDal.linkedModelSchemaGuid,
                        RevitBaseDal.winSchemaGuid,
                        RevitBaseDal.roomSchemaGuid,
                        RevitBaseDal.amnSchemaGuid
                        );
                }

                FilteredElementCollector dataStorages = new FilteredElementCollector(RevitBaseDal.document).OfClass(typeof(DataStorage));

                if (dataStorages == null)
                {
                    return null;
                }

                foreach (DataStorage dataStorage in dataStorages)
                {
                    // Storages with a blank name are skipped, so Equals is never called on a null
                    // Name.
                    if (!(string.IsNullOrWhiteSpace(dataStorage.Name)))
                    {
                        if (dataStorage.Name.Equals(parameter1Name, StringComparison.OrdinalIgnoreCase))
                        {
                            linkedStorage = dataStorage;
                            // Only the first match is used; a later storage with the same name is
                            // ignored.
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                linkedStorage = null;
            }

            return linkedStorage;
        }

        /// <summary>
        /// Makes a new DataStorage named with the id and attaches a new entity whose "Parameter1"
        /// is the same id, so a later SelectLinkedModelDS finds it by name. The list fields are
        /// left unset. This needs a non-null schema, which SelectLinkedModelDS supplies, and an
        /// open transaction, because the document is modified and no transaction is opened here.
        /// Any failure returns null.
        /// </summary>
        private DataStorage CreateLinkedModelDS(string linkedModelElementId, Schema linkedModelSchema)
        {
            try
            {
                DataStorage linkedStorage = DataStorage.Create(RevitBaseDal.document);
                linkedStorage.Name = linkedModelElementId;

                Entity linkedEnt = new Entity(linkedModelSchema);
                linkedEnt.Set<string>("Parameter1", linkedModelElementId);
                linkedStorage.SetEntity(linkedEnt);

                return linkedStorage;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region Get Methods

        /// <summary>
        /// Looks up the storage first and creates it only when it is missing and createIfMissing is
        /// true. Null means it was not found and not created, or a step failed.
        /// </summary>
        public DataStorage GetLinkedModelDS(string linkedModelElementId, bool createIfMissing, ref Schema linkedModelSchema)
        {
            try
            {
                DataStorage linkedStorage = SelectLinkedModelDS(linkedModelElementId, ref linkedModelSchema);

                if (linkedStorage == null && createIfMissing)
                {
                    linkedStorage = CreateLinkedModelDS(linkedModelElementId, linkedModelSchema);
                }

                return linkedStorage;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Maps each item in the named list field to the id parsed from its "Parameter1". Items
        /// that don't parse are dropped, and a repeated id keeps the later item. For example, items
        /// with "12", "x" and "12" give {12: third item}. Returns null when there is no storage, no
        /// valid entity, a stored id that doesn't match, or any exception.
        /// </summary>
        public Dictionary<long, Entity> GetLinkedModelEntities(string fieldName, long linkedModelElementId)
        {
            try
            {
                Schema linkedModelSchema = null;

                // The long is turned into its decimal text so it can match storage names, e.g. 345
                // becomes "345".
                string linkedModelIdString = linkedModelElementId.ToString();
                DataStorage linkedStorage = SelectLinkedModelDS(linkedModelIdString, ref linkedModelSchema);

                if (linkedStorage != null)
                {
                    Entity linkedEnt = linkedStorage.GetEntity(linkedModelSchema);

                    // A storage with this name can exist without an entity of this schema.
                    if (!linkedEnt.IsValid())
                    {
                        return null;
                    }

                    string linkedModelParameter1 = linkedEnt.Get<string>("Parameter1");
                    // The stored id must equal the storage name as well; otherwise the storage is
                    // treated as not belonging to this linked model.
                    if (!string.IsNullOrWhiteSpace(linkedModelParameter1) && linkedModelParameter1.Equals(linkedModelIdString, StringComparison.OrdinalIgnoreCase))
                    {
                        IList<Entity> linkedEntities = linkedEnt.Get<IList<Entity>>(fieldName);
                        Dictionary<long, Entity> dictionary = new Dictionary<long, Entity>();

                        foreach (Entity entity in linkedEntities)
                        {
                            long linkedEntityId;
                            bool success = long.TryParse(entity.Get<string>("Parameter1"), out linkedEntityId);
                            if (success)
                            {
                                dictionary[linkedEntityId] = entity;
                            }
                        }

                        return dictionary;
                    }
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region Update Methods

        /// <summary>
        /// Replaces only the first list item whose parsed "Parameter1" equals entityIdToUpdate.
        /// When nothing matches, nothing is appended, and the unchanged list is still written back.
        /// The storage is created if missing.
        /// </summary>
        public void UpdateLinkedModelEntity(string fieldName, long linkedModelElementId, Entity entityToUpdate, long entityIdToUpdate)
        {
            try
            {
                Schema linkedModelSchema = null;
                DataStorage linkedStorage = GetLinkedModelDS(linkedModelElementId.ToString(), true, ref linkedModelSchema);

                if (linkedStorage == null)
                {
                    return;
                }

                Entity linkedEnt = linkedStorage.GetEntity(linkedModelSchema);

                if (!linkedEnt.IsValid())
                {
                    return;
                }

                IList<Entity> linkedEntities = linkedEnt.Get<IList<Entity>>(fieldName);

                if (linkedEntities != null)
                {
                    // -1 marks "no match".
                    int IndexOfEntityToUpdate = -1;

                    for (int i = 0; i < linkedEntities.Count; i++)
                    {
                        long linkedEntityId;
                        bool success = long.TryParse(linkedEntities[i].Get<string>("Parameter1"), out linkedEntityId);
                        if (success && linkedEntityId == entityIdToUpdate)
                        {
                            IndexOfEntityToUpdate = i;
                            break;
                        }
                    }

                    if (IndexOfEntityToUpdate >= 0)
                    {
                        linkedEntities[IndexOfEntityToUpdate] = entityToUpdate;
                    }
                }

                // Editing the list changes only the local entity. Setting it on the field and
                // calling SetEntity is what stores it on the element.
                Field winEntitiesField = linkedModelSchema.GetField(fieldName);
                linkedEnt.Set<IList<Entity>>(winEntitiesField, linkedEntities);
                linkedStorage.SetEntity(linkedEnt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region Delete Methods

        /// <summary>
        /// Removes only the first item whose parsed id equals entityIdToDelete. Later items with
        /// the same id stay, so GetLinkedModelEntities can still return that id.
        /// </summary>
        public void DeleteFromLinkedModelEntities(string fieldName, long linkedModelElementId, long entityIdToDelete)
        {
            try
            {
                Schema linkedModelSchema = null;
                DataStorage linkedStorage = GetLinkedModelDS(linkedModelElementId.ToString(), true, ref linkedModelSchema);

                if (linkedStorage == null)
                {
                    return;
                }

                Entity linkedEnt = linkedStorage.GetEntity(linkedModelSchema);

                if (!linkedEnt.IsValid())
                {
                    return;
                }

                IList<Entity> linkedEntities = linkedEnt.Get<IList<Entity>>(fieldName);

                if (linkedEntities != null)
                {
                    int IndexOfEntityToDelete = -1;

                    for (int i = 0; i < linkedEntities.Count; i++)
                    {
                        long linkedEntityId;
                        bool success = long.TryParse(linkedEntities[i].Get<string>("Parameter1"), out linkedEntityId);
                        if (success && linkedEntityId == entityIdToDelete)
                        {
                            IndexOfEntityToDelete = i;
                            break;
                        }
                    }

                    if (IndexOfEntityToDelete >= 0)
                    {
                        linkedEntities.RemoveAt(IndexOfEntityToDelete);
                    }
                }

                Field winEntitiesField = linkedModelSchema.GetField(fieldName);
                linkedEnt.Set<IList<Entity>>(winEntitiesField, linkedEntities);
                linkedStorage.SetEntity(linkedEnt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region Create Methods
        /// <summary>
        /// Adds the given entities to the end of the named list, keeping their order and not
        /// checking for duplicates. Appending id 7 to a list that already has 7 leaves two such
        /// items, and GetLinkedModelEntities then keeps the appended one.
        /// </summary>
        public void AppendToLinkedModelEntities(string fieldName, long linkedModelElementId, List<Entity> entities)
        {
            try
            {
                Schema linkedModelSchema = null;
                DataStorage linkedStorage = GetLinkedModelDS(linkedModelElementId.ToString(), true, ref linkedModelSchema);

                if (linkedStorage == null)
                {
                    return;
                }

                Entity linkedEnt = linkedStorage.GetEntity(linkedModelSchema);

                if (!linkedEnt.IsValid())
                {
                    return;
                }

                IList<Entity> existingEntities = linkedEnt.Get<IList<Entity>>(fieldName);

                // An unset list field is treated as empty so the first append starts a new list.
                if(existingEntities == null)
                {
                    existingEntities = new List<Entity>();
                }

                // A null entities argument throws here, and the catch rethrows it.
                entities.ForEach(ent => existingEntities.Add(ent));

                Field winEntitiesField = linkedModelSchema.GetField(fieldName);
                linkedEnt.Set<IList<Entity>>(winEntitiesField, existingEntities);
                linkedStorage.SetEntity(linkedEnt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }
}
