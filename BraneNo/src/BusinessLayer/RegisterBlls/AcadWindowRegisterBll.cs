/*
 * Implements the AutoCAD side of window registration: adding, updating, deleting and reading
 * glazing properties of window polylines on top of the base register logic. Each operation
 * combines drawing work (layers, faces, labels, UCS) with the window data store reached through
 * winDal and an optional shared connection. Layer names carry glazing values, so Delete writes
 * GM/VLT suffixes that SetPropertiesFromLayer can later parse back after TrimLayer strips the
 * prefix.
 */
using BridaNex;
using ZENVELOR.WPFControls.View;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace BraneNo.BusinessLayer.RegisterBlls
{
    class AcadWindowRegisterBll : WindowRegisterBll
    {
        public override bool Add(Window w, bool addLabel, IConnectionDal conn = null)
        {
            if (w.Face == null || this.IsRegistered(w.Face.Id, conn))
            {
                DisplayMessage($"\nThe Polyline is either not valid or is already registered as SELLARIO entity.");
                return false;
            }
            if (this.IsRegistered(w.Face.Id, "WINDOW", conn) && GetUserOptions($"\nThis window polyline is already registered. Would you like to overwrite it?", new string[]{ "Yes", "No" }).StartsWith("n"))
            {
                return false;
            }

            // The layer is ensured before the insert, so it exists even when the insert then
            // fails.
            this.CreateLayer("Registered_Windows", Color.LightGreen, conn: conn);

            if (!winDal.Insert(w, conn))
            {
                DisplayMessage($"Cannot register window: {w.UniqueId}");
                w = null;
                return false;
            }
            // The label is placed while the UCS is World and the user's UCS is restored
            // afterwards, so label positions do not depend on the current UCS.
            CoordinateSystem acsC = GetUCS();
            SetUCSToWorld();
            if (addLabel)
            {
                txtBll.AddWindowLabel(w, showResults: false, conn: conn);
            }
            SetUCS(acsC);
            return true;
        }

        public override void Update(Window w, string oldUniqueId, bool addLabel, IConnectionDal conn = null)
        {
            // A stored window found by building, floor and name while the unique id changed means
            // the new combination is already taken, so the update is refused.
            Window dbW = this.GetSingleBy(w.BuildingName, w.FloorName, w.Name);
            bool unqIdChanged = w.IsUniqueIdNotSameAs(oldUniqueId);

            if(dbW != null && unqIdChanged)
            {
                throw new Exception($"Window reference is reserved :{w.UniqueId}\nTry another combination.");
            }
            bool descritionChanged = dbW != null && w.Description.IsNotSameAs(dbW.Description);

            bool needLabelUpdate = unqIdChanged || descritionChanged;
            // With no id or description change, labels are still rebuilt when requested but the
            // window currently has no texts.
            if(addLabel && !needLabelUpdate)
            {
                this.txtBll.GetEntityTexts(w, conn);
                needLabelUpdate = w.Texts.HasNoElement();
            }
            if (needLabelUpdate)
            {
                if (addLabel)
                {
                    this.txtBll.AddWindowLabel(w, showResults: false, conn:conn);
                }
                else
                {
                    this.txtBll.DeleteLabel(w, conn);
                }
            }
            Color layerColor = Color.LightGreen;
            string layerName = "Registered_Windows";
            // Faces on the default registration layer stay there in light green; any other face
            // moves to a yellow layer named from LayerId plus "_Windows".
            if(w.Face.LayerName != "Registered_Windows")
            {
                layerColor = Color.Yellow;
                layerName = w.LayerId + "_Windows";
            }
            // Label layers are refreshed when the target layer differs or the stored file version
            // is older than the literal, and the version is restamped at the end so this runs only
            // once.
            if (layerName.IsNotSameAs(w.Face.LayerName) || w.FileVersion.CompareVer("1.2.7.0") < 0)
            {
                this.UpdateLabelLayers(w, "Window", w.LayerId, this.txtBll.SupportedWindowLabelCalcTypes);
            }
            if (!this.UpdateWindowAndFace(w, null, null, w.Face.Elevation, layerName, layerColor, w.Face.Closed, conn))
            {
                throw new Exception($"Cannot upadate window: {w.UniqueId}");
            }
            w.FileVersion = BridaNex.Helper.GetFileVersion();
        }

        public override bool UpdateWindowAndFace(Window w, List<Point3D> vertecies, Vector normal, double elevation
            , string layerName, Color layerColor, bool closed, IConnectionDal conn = null)
        {
            this.CreateLayer(layerName, layerColor, conn: conn);
            w.Face.LayerName = layerName;
            // The face is updated with Color.Empty and the window row is written only if the face
            // update succeeds, keeping the store in step with the drawing.
            bool success = this.UpdateFace(w.Face.Id, vertecies, normal, elevation, layerName, Color.Empty, closed, conn);
            if (success)
            {
                this.winDal.Update(w, conn);
            }
            return success;
        }

        public override bool Delete(Window w, bool keepPropertiesOnLayer, IConnectionDal conn = null)
        {
            // Builds a layer name holding the glazing values, the inverse of
            // SetPropertiesFromLayer: a multiplier of 0.8 and a transmittance of 0.637 with mode
            // All give "_GM 80_VLT 70" after DefaultRegLayer, since 0.637*100/0.91 = 70.
            string windowLayer = this.DefaultRegLayer;
            if (w.PropertiesFromParam == ParamMode.All)
            {
                windowLayer = $"{this.DefaultRegLayer}_GM {w.GlazeMulitplier * 100}_VLT {(w.GlazingTransmitance * 100 / 0.91).Round(1)}";
            }
            else if (w.PropertiesFromParam == ParamMode.GMOnly)
            {
                windowLayer = $"{this.DefaultRegLayer}_GM {w.GlazeMulitplier * 100}";
            }
            else if (w.PropertiesFromParam == ParamMode.VLTOnly)
            {
                windowLayer = $"{this.DefaultRegLayer}_VLT {(w.GlazingTransmitance * 100 / 0.91).Round(1)}";
            }
            w.Face.LayerName = windowLayer;
            CreateLayer(windowLayer, Color.Cyan, conn: null);
            if (w == null || w.Face.Id == null)
            {
                return false;
            }
            this.txtBll.DeleteLabel(w, conn);
            this.solidBll.DeleteAllSolids(w, conn);

            // Only VSC, APSH and ADF calc points are removed here; a failure on one is logged and
            // the loop goes on, so the window record is still deleted.
            if (w.CalcPointId.HasElement())
            {
                foreach (var pair in w.CalcPointId)
                {
                    string typeStr = pair.Key;
                    if (typeStr == "VSC" || typeStr == "APSH" || typeStr == "ADF")
                    {
                        try
                        {
                            this.DeleteEntity(pair.Value, conn);
                        }
                        catch (Exception ex)
                        {
                            Helper.Logger.Log($"Failed to delete {typeStr} calc point for window {w.UniqueId}. Error: {ex.Message}");
                        }
                    }
                }
            }
            return this.winDal.Delete(w, conn);
        }

        public override void SetPropertiesFromLayer(Window w, string windowLayer)
        {
            ParamMode param = ParamMode.None;
            // For example "Window_Polylines_GM 80_VLT 70" becomes "GM 80_VLT 70" and splits into
            // "GM 80" and "VLT 70"; any other parts are ignored.
            windowLayer = AcadWindowRegisterBll.TrimLayer(windowLayer, "Window_Polylines");
            string[] arr = windowLayer.Split('_');
            if (arr.Length < 1)
            {
                w.PropertiesFromParam = param;
                return;
            }
            for (int i = 0; i < arr.Length; i++)
            {
                if (arr[i].StartsWith("GM", StringComparison.OrdinalIgnoreCase))
                {
                    // The number is read as a percent, with the current multiplier in percent
                    // passed as the second argument, and stored as a fraction: "GM 80" gives 0.8.
                    double gm = arr[i].ExtractNumber(w.GlazeMulitplier * 100);
                    w.GlazeMulitplier = gm / 100;
                    param |= ParamMode.GMOnly;
                }
                else if (arr[i].StartsWith("VLT", StringComparison.OrdinalIgnoreCase))
                {
                    // "VLT 70" gives 70*0.91/100 = 0.637 as the stored transmittance.
                    double vlt = arr[i].ExtractNumber(w.GlazingTransmitance * 100 / 0.91);
                    w.GlazingTransmitance = vlt * 0.91 / 100;
                    var map = GetParameterMap(Helper.ParameterMapName.GlassTransmittance);
                    string name = $"No Name ({w.GlazingTransmitance})";
                    // An unseen transmittance is added to the glass transmittance map under a
                    // generated name, saved, and listeners are notified so parameter lists
                    // refresh.
                    if (!map.ContainsKey(name))
                    {
                        map.Add($"No Name ({w.GlazingTransmitance})", w.GlazingTransmitance);
                        this.UpdateParameterMap(Helper.ParameterMapName.GlassTransmittance, map);
                        SelectEntitiesControl.ParameterListChangedEvent?.Invoke(Helper.EntityType.Window, Helper.ParameterMapName.GlassTransmittance);
                    }
                    param |= ParamMode.VLTOnly;
                }
            }
            w.PropertiesFromParam = param;
        }
        /// <summary>
        /// Returns the text after the first occurrence of k with leading underscores removed, or s
        /// unchanged when k is absent: "Layer_Window_Polylines_GM 80" with k "Window_Polylines"
        /// gives "GM 80".
        /// </summary>
        public static string TrimLayer(string s, string k)
        {
            if (!s.Contains(k))
                return s;
            return s.Substring(s.IndexOf(k) + k.Length).TrimStart('_');
        }
    }
}
