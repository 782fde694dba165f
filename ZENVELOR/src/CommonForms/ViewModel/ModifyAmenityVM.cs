/*
 * Updates, unregisters and groups amenities through the logic layers reached from uiBase. Update
 * and unregister each run the whole batch in one transaction on a single connection: per-amenity
 * failures are counted and logged without aborting the batch, while a failure outside the loop
 * counts every item as failed. Both raise AmenityListChanged afterward and report a summary, on
 * the dialog's status bar after an update, and after an unregister as a message box on failure or
 * a room report on success. The group methods build named face-id groups whose names start with
 * "AG_", replacing any existing group of the same name by deleting it and then adding it.
 */
namespace ZENVELOR.CommonForms.ViewModel
{
    using BridaNex;
    using static BridaNex.Helper;
    using ZENVELOR.UIBase;
    using ZENVELOR.WriteResults;
    using DrasaVan.BusinessLayer.RegisterBlls;
    using DrasaVan.DataAccessLayer;
    using DrasaVan.DataAccessLayer.Framework;
    using ZENVELOR.WPFControls.ViewModel;
    using ZENVELORHelper;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using CheckBox = System.Windows.Controls.CheckBox;
    using ComboBox = System.Windows.Controls.ComboBox;
    using Image = System.Windows.Controls.Image;
    using Label = System.Windows.Controls.Label;
    using ZENVELOR.CommonForms.View;

    /// <summary>
    /// Defines the <see cref="ModifyAmenityVM" />.
    /// </summary>
    public class ModifyAmenityVM : ViewModelBase
    {
        /// <summary>
        /// Defines the uiBase.
        /// </summary>
        protected ZENVELORBase uiBase;

        /// <summary>
        /// Defines the amntRgstBll.
        /// </summary>
        private AmenityRegisterBll amntRgstBll;

        /// <summary>
        /// Defines the Conn.
        /// </summary>
        protected IConnectionDal conn;

        /// <summary>
        /// Raised after an update with this view model as sender, and after an unregister with the
        /// list of deleted amenities as sender.
        /// </summary>
        public EventHandler AmenityListChanged;
        public EventHandler<ParameterMapName> AmenityNamesChanged;
        /// <summary>
        /// Marks a group as an amenity group; ClearAllAmenityGroups deletes only groups whose names
        /// start with it, case-sensitively.
        /// </summary>
        private readonly string amenityGroupPrefix = "AG_";

        /// <summary>
        /// Keeps one connection for the lifetime of the view model, and each update or unregister
        /// disposes it in finally. That ends only its transaction, so the next call on the same
        /// instance starts a new one on it.
        /// </summary>
        public ModifyAmenityVM(ZENVELORBase uiBase)
        {
            this.uiBase = uiBase;
            this.amntRgstBll = AmenityRegisterBll.GetInstance();
            this.conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
            this.AddToVisibleControls();
        }

        /// <summary>
        /// The UpdateAmenities.
        /// </summary>
        /// <param name="_amenitiesToBeUpdated">The amenitiesToBeUpdated<see cref="object"/>.</param>
        public virtual void UpdateAmenities(object _amenitiesToBeUpdated)
        {
            int errors = 0;
            // The parameter is an object, as from a command parameter; each pair's Key is the
            // edited amenity and its Value the previous one. A different type yields null.
            var amenityInfos = _amenitiesToBeUpdated as List<KeyValuePair<Amenity, Amenity>>;

            try
            {
                // Layers are collected across the whole batch so they are deleted once, after the
                // loop, inside the same transaction.
                var layersCopyToPurge = new HashSet<string>();
                this.conn.StartTransaction();
                foreach (var amenityInfo in amenityInfos)
                {
                    var updatedAmenity = amenityInfo.Key;
                    var previousAmenity = amenityInfo.Value;

                    try
                    {
                        // Uses the first vertex of the updated face; a face without vertices
                        // throws here and counts as a failure for that amenity only.
                        var trPoint = this.uiBase.GetTranslationPoint(updatedAmenity.Face.Vertecies[0]);
                        this.amntRgstBll.Update(updatedAmenity, trPoint, previousAmenity.UniqueId, this.conn);
                        layersCopyToPurge.UnionWith(updatedAmenity.LayersToPurge);
                        // Cleared once copied into the set, so a later update of the same object
                        // does not purge these layers again.
                        updatedAmenity.LayersToPurge.Clear();
                    }
                    catch (Exception exception)
                    {
                        errors++;
                        Logger.Log(string.Format("Cannot update amenity: {0}{1} Error:{2}", updatedAmenity.UniqueId, Environment.NewLine, exception.Message));

                        continue;
                    }
                }

                if (layersCopyToPurge.HasElement())
                {
                    this.uiBase.EntityBll.DeleteLayer(layersCopyToPurge.ToList(), this.conn);
                }

                this.uiBase.EntityBll.UnHighLight();
                this.uiBase.EntityBll.RefreshScreen();
                // Commits only after layer deletion, unhighlighting and screen refresh succeed; an
                // exception in any of them skips the commit.
                this.conn.CommitTransaction();
            }
            catch (Exception exception)
            {
                // An outer failure counts every amenity as failed: with 4 amenities the message
                // becomes "0 out of …".
                errors = amenityInfos?.Count ?? errors;
                Logger.Log(string.Format("Cannot update amenities: {0}", exception.Message));
            }
            finally
            {
                // Runs on success and failure alike, ending the transaction on this connection.
                this.conn?.Dispose(true);
            }

            this.AmenityListChanged?.Invoke(this, EventArgs.Empty);
            var totalAmenity = amenityInfos.Count;
            var message = $"{UIHelper.EntityCountPrefix(totalAmenity, "Amenity")} Updated.";
            // Example: 5 amenities with 2 failures give "3 out of " followed by the five-amenity
            // count text, "Updated." and a pointer to the log file.
            if (errors > 0)
            {
                message = $"{(totalAmenity - errors)} out of {message}.\nPlease refer to the log file for the errors.";
            }
            
            ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, message);
        }

        /// <summary>
        /// The UnregisterAmenities.
        /// </summary>
        /// <param name="_amenitiesToBeUnregistered">The amenitiesToBeUnregistered<see cref="object"/>.</param>
        public virtual void UnregisterAmenities(object _amenitiesToBeUnregistered)
        {
            var amenitys = _amenitiesToBeUnregistered as List<Amenity>;
            // A null or wrongly typed argument returns silently: no status message and no list
            // change event.
            if (amenitys == null)
            {
                return;
            }

            var errors = 0;
            var unHighLightFaceIds = new List<ID>();
            var deletedAmenities = new List<Amenity>();

            try
            {
                this.conn.StartTransaction();
                foreach (var amenity in amenitys)
                {
                    var result = false;
                    try
                    {
                        result = this.amntRgstBll.Delete(amenity, this.conn);
                        // Added whenever Delete returns, including when it returns false, so that
                        // face is unhighlighted too.
                        unHighLightFaceIds.Add(amenity.Face.Id);
                    }
                    catch
                    {
                        // A thrown exception and a false return are treated alike: counted, logged
                        // and skipped.
                        result = false;
                    }

                    if (result)
                    {
                        deletedAmenities.Add(amenity);
                    }
                    else
                    {
                        errors++;
                        Logger.Log("Cannot unregister amenity: ", amenity.UniqueId);
                        continue;
                    }
                }

                if (deletedAmenities.HasElement())
                {
                    var cleanResultsBase = WriteResultsFactory.CreateInstance(CalculationType.Thermal) as WriteResultsRoomBase;
                    // OfType<Room> passes on only the deleted amenities whose runtime type is
                    // Room; their thermal contours in the AG group are cleaned.
                    cleanResultsBase?.CleanContoursRoom(deletedAmenities.OfType<Room>().ToList(), CalculationType.Thermal, GROUPS.AG);
                }
                this.uiBase.EntityBll.UnHighLight(unHighLightFaceIds.ToArray());
                this.conn.CommitTransaction();
            }
            catch (Exception exception)
            {
                errors = amenitys.Count;
                // Cleared so listeners of AmenityListChanged receive an empty list when the batch
                // fails as a whole.
                deletedAmenities.Clear();
                Logger.Log(string.Format("Cannot unregister amenities: {0}", exception.Message));
            }
            finally
            {
                this.conn?.Dispose(true);
            }

            // The sender is the deleted list, not this view model, so handlers must cast sender to
            // read it.
            this.AmenityListChanged?.Invoke(deletedAmenities, EventArgs.Empty);
            var totalAmenity = amenitys.Count;
            var message = $"{UIHelper.EntityCountPrefix(totalAmenity, "Amenity")} Unregistered.";
            if (errors > 0)
            {
                message = $"{(totalAmenity - errors)} out of {message}.\nPlease refer to the log file for the errors.";
                // Failures show a message box; success instead raises a report on RoomBll.Events,
                // which reaches the progress bar while the dialog has it subscribed through
                // ToggleUIBaseEvent.
                System.Windows.MessageBox.Show(message);
            }
            else
            {
                uiBase.RoomBll.Events.OnReportCreated(this, new DrasaVan.Notification.ReportArgs { Message = message });
            }
        }

        /// <summary>
        /// The CreateGroup.
        /// </summary>
        /// <param name="_groupByFunc">The _groupByFunc<see cref="object"/>.</param>
        public virtual void CreateGroup(object _groupByFunc)
        {
            // The argument must be a Func<Amenity, string> that yields each amenity's group key;
            // anything else returns silently.
            if (!(_groupByFunc is Func<Amenity, string> groupByFunc))
            {
                return;
            }
            try
            {
                var amenities = this.uiBase.AmenityBll.GetAll();
                if (!amenities.HasElement())
                {
                    throw new Exception("No amenities to create group.");
                }
                var amenityGroups = amenities.GroupBy(groupByFunc);

                var groups = new Dictionary<string, List<ID>>(StringComparer.OrdinalIgnoreCase);
                foreach (var amenityGroup in amenityGroups)
                {
                    // Amenities whose key is null, empty or whitespace belong to no group.
                    if (string.IsNullOrWhiteSpace(amenityGroup.Key))
                    {
                        continue;
                    }
                    // Keys are uppercased and the dictionary ignores case, so keys "Lobby" (2
                    // amenities) and "lobby" (1 amenity) both map to "AG_LOBBY" with 3 face ids.
                    var groupName = this.amenityGroupPrefix + amenityGroup.Key.ToUpper();
                    var faceIds = amenityGroup.Select(a => a.Face.Id).ToList();
                    if (groups.ContainsKey(groupName))
                    {
                        groups[groupName].AddRange(faceIds);
                    }
                    else
                    {
                        groups[groupName] = faceIds;
                    }
                }

                foreach (var keyValuePair in groups)
                {
                    // Deleting first makes Add replace any existing group of the same name instead
                    // of merging with it.
                    this.uiBase.GroupBll.Delete(keyValuePair.Key);
                    this.uiBase.GroupBll.Add(keyValuePair.Key, keyValuePair.Value);
                }

                // The count is the number of distinct group names after merging, not the number of
                // raw keys.
                ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this,
                    $"{groups.Count} group(s) have been created.");

            }
            catch (Exception e)
            {
                Logger.Log(e.Message);
                System.Windows.MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Creates the group of all amenities.
        /// </summary>
        public virtual void CreateAGAllGroup()
        {
            try
            {
                var groupName = this.amenityGroupPrefix + "ALL";
                var amenities = this.uiBase.AmenityBll.GetAll();
                if (!amenities.HasElement())
                {
                    MessageBox.Show("No Amenities to create Group.");
                    return;
                }

                // Sort's result is not read, so any effect on the order of face ids comes through
                // the list itself.
                this.uiBase.AmenityBll.Sort(amenities);

                // Replaces any earlier "AG_ALL" group with the current full set of amenities.
                this.uiBase.GroupBll.Delete(groupName);
                var faceIds = amenities.Select(a => a.Face.Id).ToList();
                this.uiBase.GroupBll.Add(groupName, faceIds);

                ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this,
                    $"{groupName} group created.");
            }
            catch (Exception e)
            {
                Logger.Log(e.Message);
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// The ClearAllAmenityGroups.
        /// </summary>
        public virtual void ClearAllAmenityGroups()
        {
            try
            {
                var groups = this.uiBase.GroupBll.GetAll();
                if (!groups.HasElement())
                {
                    return;
                }
                var groupCount = 0;
                foreach (var group in groups)
                {
                    // Only prefixed groups are removed: with groups AG_A, AG_B and FLOOR1, two are
                    // deleted and "2 group(s) deleted." is reported.
                    if (group.Name.StartsWith(this.amenityGroupPrefix))
                    {
                        this.uiBase.GroupBll.Delete(group.Name);
                        groupCount++;
                    }
                }

                ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this,
                    $"{groupCount} group(s) deleted.");
            }
            catch (Exception e)
            {
                Logger.Log(e.Message);
                System.Windows.MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// The CreateGroupByAmenitySelected.
        /// </summary>
        /// <param name="_selectedAmenities">The _selectedAmenities<see cref="object"/>.</param>
        public virtual void CreateGroupByAmenitySelected(object _selectedAmenities)
        {
            try
            {
                var amenities = _selectedAmenities as List<Amenity>;
                // A null or wrongly typed argument makes Select throw; the catch shows that error
                // in a message box.
                var faceIds = amenities.Select(a => a.Face.Id).ToList();
                if (!faceIds.HasElement())
                {
                    throw new Exception("Please select amenities in the list to create the group");
                }
                var groupName =
                   UIHelper.DisplayInputBox("Enter a Amenity group name", "Group Name", this.amenityGroupPrefix);
                if (string.IsNullOrEmpty(groupName))
                {
                    return;
                }

                // The prefix is required so that ClearAllAmenityGroups can find and remove this
                // group later.
                if (!groupName.StartsWith(this.amenityGroupPrefix))
                {
                    throw new Exception("Please enter a valid amenity group name starting with " + amenityGroupPrefix);
                }

                // Deleting first replaces any existing group with this name instead of adding to
                // it.
                this.uiBase.GroupBll.Delete(groupName);
                this.uiBase.GroupBll.Add(groupName, faceIds);

                ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this,
                    $"{groupName} group has been created with {faceIds.Count} rooms.");
            }
            catch (Exception e)
            {
                Logger.Log(e.Message);
                System.Windows.MessageBox.Show(e.Message);
            }
        }
    }
}
