/*
 * Provides the AutoCAD commands for information, help and diagnostics. One command traces sample
 * light paths from a picked point through the loaded raytracing scene. Another lists rooms,
 * amenities or windows whose stored results for a calculation are missing or not above zero. The
 * rest show the version, company code, about box, info palette and help, or open the log file, job
 * folder or settings folder. Model loading in LoadModel is shared by the trace command: it reads
 * the group's model file, builds the scene on the calculation's raytracer and returns the
 * coordinate shift that picked points must be moved by.
 */
using BridaNex;
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Autodesk.AutoCAD.Runtime;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;
using DrasaVan.BusinessLayer.Calculation;
using Autodesk.AutoCAD.DatabaseServices;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using System.Diagnostics;
using Microsoft.Win32;
using System.Windows.Controls;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using SerializationHelper;
using DrasaVan.BusinessLayer;
using ZENVELORHelper;
using ZENVELOR;
using ZENVELOR.WPFControls.View;
using System.Windows.Forms;
using ZENVELOR.CommonForms;
using ZENVELOR.UIBase;
using static BridaNex.Helper;

namespace BraneNo.Autocad
{
    public partial class AutocadCommand
    {

        /// <summary>
        /// Interactive trace. It loads a group's scene, asks for a bounce limit, a sample count, a
        /// start point and an optional second point, then draws the resulting path segments. Every
        /// prompt that is cancelled ends the command quietly; exceptions are written to the command
        /// line.
        /// </summary>
        [CommandMethod("SELLARIOTrace")]
        public void SELLARIOTrace()
        {
            try
            {
                ZENVELORBase zenveLorBase = InitializeUIBase();


                var rand = new Random();
                ModelDetails md;
                LightVector shiftcoordL;
                // The calculation object is only used here as a holder for the raytracer and scene
                // that LoadModel fills in.
                CalculationBll calBll = CalculationFactory.CreateCalculation(default(RenderingMethod), CalculationType.SkyView, Regulations.ISRSM51, 800, 640, RaytracingMethod.Classic);
                // LoadModel prompts for the group and returns the shift between drawing and scene
                // coordinates; false means the user cancelled, no model file was found or loading
                // failed.
                if (!LoadModel(calBll, zenveLorBase.EntityBll.DocumentJobFolder, out shiftcoordL, out md, zenveLorBase))
                {
                    return;
                }

                AccelarateIntersect scene = calBll.Raytracer.Scene;

                PromptStringOptions pmopt = new PromptStringOptions("Min Path length: ");
                PromptResult pmres = acCurEd.GetString(pmopt);

                if (pmres.Status != PromptStatus.OK)
                {
                    return;
                }

                // The lower bounce limit is fixed at zero; only the upper limit comes from the
                // user.
                int minbounces = 0;
                // The number typed at the "Min Path length" prompt becomes the maximum bounce
                // count passed to GetReflRay.
                int maxbounces = UIHelper.Parse<int>(pmres.StringResult);

                pmopt = new PromptStringOptions("Number of samples: ");
                pmres = acCurEd.GetString(pmopt);
                if (pmres.Status != PromptStatus.OK)
                {
                    return;
                }
                // The sample count is a double, so the loop below runs ceiling(n) times, e.g. 2.5
                // gives passes i = 0, 1, 2.
                double numsamples = UIHelper.Parse<double>(pmres.StringResult, 1.0);

                PromptPointOptions ppopt = new PromptPointOptions("pick point");
                PromptPointResult pprlt = acCurEd.GetPoint(ppopt);
                if (pprlt.Status != PromptStatus.OK)
                {
                    return;
                }

                // Points are picked in the current UCS and moved to world coordinates, then
                // shifted by shiftcoordL into the scene's coordinate frame.
                Point3d picklpt = pprlt.Value.TransformBy(acCurEd.CurrentUserCoordinateSystem);
                LightVector vtrace = new LightVector(picklpt.X, picklpt.Y, picklpt.Z);
                vtrace -= shiftcoordL;

                LightVector vnext = LightVector.Zero;
                LightRay ray = new LightRay(vtrace, vnext, 0.0);

                ISect lastisect = ISect.Null;

                ppopt = new PromptPointOptions("pick second point for ray dir[ESC for a random hemispherical smaple]");
                pprlt = acCurEd.GetPoint(ppopt);
                // With a second point, the direction runs from the scene-space start toward that
                // point and one ray is traced into the scene; lastisect is whatever it hits first.
                if (pprlt.Status == PromptStatus.OK)
                {
                    Point3d apt = pprlt.Value.TransformBy(acCurEd.CurrentUserCoordinateSystem);

                    vnext = new LightVector(apt.X, apt.Y, apt.Z) - vtrace;
                    vnext.Normalize();
                    ray = new LightRay(vtrace.Extent(vnext, 0.001), vnext, LightRay.Epsilon);
                    lastisect = scene.Trace(ray);
                }
                else
                {
                    LightTriangle ltr = new LightTriangle();
                    ltr.Mesh = new LightMesh();
                    ltr.Normal = new LightVector(0.0, 0.0, 1.0);
                    ltr.Tangent = vtrace.Transfer(0, -1, 0) - vtrace;
                    ltr.Mesh.Materials.Add(0, new Diffuse(LightVector.One));
                    vnext = new LightVector(0.0, 0.0, -1.0);
                    lastisect = new ISect(ltr, new LightRay(vtrace, vnext, 0.0), 0.0);
                }

                // rays is shared with GetReflRay and DrawLines, so it is emptied before any path
                // is built.
                rays.Clear();

                if (!ISect.IsNull(lastisect))
                {
                    for (int i = 0; i < numsamples; i++)
                    {
                        // Cleared on every pass so each sample's path is collected on its own.
                        rays.Clear();
                        GetReflRay(lastisect.Ray, lastisect, rand, scene, shiftcoordL, minbounces, maxbounces);

                    }
                }
                else
                {
                    // Reached when the traced ray hit nothing; a segment from the start to the
                    // point 10 units along the direction is drawn instead.
                    var sundir = ray.Start + ray.Dir * 10;
                    rays.Add(new LightRay(ray.Start, sundir, LightRay.Epsilon));
                    DrawLines(rays, shiftcoordL);
                }
            }
            catch (System.Exception ex)
            {
                acCurEd.WriteMessage(ex.Message);
            }
        }

        /// <summary>
        /// Opens the room info palette. If the open palette cannot be confirmed as linked to the
        /// active document, including when that check throws, its palette set is removed first so
        /// the one added below belongs to the current drawing.
        /// </summary>
        [CommandMethod("SELLARIOInfo")]
        public void SELLARIOInfo()
        {
            string windowtitle = "SELLARIO Info";
            try
            {
                var uiBase = InitializeUIBase();
                var modelCheckCtrl = new RoomInfoCtrl(uiBase);

                bool haslink = true;

                try
                {
                    haslink = uiBase.IsDialogLinkedWithActiveDocument(RoomInfoCtrl.LinkedDocumentFullPath, windowtitle, modelCheckCtrl);
                }
                catch
                {
                    haslink = false;
                }

                if (!haslink)
                {
                    uiBase.RemovePaletteSet(modelCheckCtrl.PaletteGuid);
                }

                uiBase.AddPaletteSet(modelCheckCtrl, true, windowtitle, modelCheckCtrl.PaletteGuid, new Action<object>(modelCheckCtrl.PaletteHidden));
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error occurred when opening the " + windowtitle + " dialog\n" + ex.Message);
            }
        }

        /// <summary>
        /// Command entry point; the defaults passed here are replaced by the user's choices because
        /// interactive is true.
        /// </summary>
        [CommandMethod("NoResults")]
        public void NoResults()
        {
            NoResults(CalculationType.DaylightFactor, GROUPS.PROPOSED, true);
        }


        /// <summary>
        /// Collects entities whose results for calctype and group are absent or not above zero,
        /// logs each one, and in interactive mode reports the count and highlights them. Any other
        /// calculation type matches no case and returns an empty list. On an exception the message
        /// goes to the current sink and the entities gathered so far are returned.
        /// </summary>
        public List<ComputableEntity> NoResults(CalculationType calctype, GROUPS group, bool interactive = false)
        {
            List<ComputableEntity> errorEntities = new List<ComputableEntity>();
            // Messages go to the log unless interactive mode switches them to the drawing's
            // message display; if InitializeUIBase throws, the log is still used.
            Action<string> message = Logger.Log;
            try
            {
                var uiBase = InitializeUIBase();

                if (interactive)
                {
                    message = uiBase.EntityBll.DisplayMessage;
                }

                if (interactive)
                {
                    uiBase.EntityBll.UnHighLight();

                    string grpwanted = uiBase.EntityBll.GetUserOptions("", new[] { "Proposed", "Existing" });

                    // An empty choice, e.g. a cancelled prompt, throws so the catch below reports
                    // it and an empty list is returned.
                    if (String.IsNullOrWhiteSpace(grpwanted))
                        throw new System.Exception("Please select a valid Group");

                    group = Helper.ParseEnum<GROUPS>(grpwanted, true);

                    string calcwanted = uiBase.EntityBll.GetUserOptions("", new[] { "ROL", "DD", "ADF", "VSC", "APSH", "AMENITY" });

                    if (String.IsNullOrWhiteSpace(calcwanted))
                        throw new System.Exception("Please select a valid Calculation type");

                    calctype = Helper.ParseEnum<CalculationType>(calcwanted, true);
                }

                 // Any group other than EXISTING maps to 1, e.g. PROPOSED reads Result[1] and
                 // EXISTING reads Result[0].
                 int resindex = group == GROUPS.EXISTING ? 0 : 1;  // index into the result arrays DF/SC,APSH have both existing and proposed results

                switch (calctype)
                {
                    case CalculationType.ROL:
                    case CalculationType.DD:
                        // A room counts as missing a result when it has no lit area for this
                        // calculation, the result array is null, or the chosen slot is zero or
                        // negative.
                        uiBase.RoomBll.GetAll().ForEach( r => 
                        {
                             if ( (!r.LitAreas.ContainsKey(calctype)) || r.LitAreas[calctype].Result == null || r.LitAreas[calctype].Result[resindex] <= 0)
                            {
                                errorEntities.Add(r);
                            }
                        });
                        break;

                    case CalculationType.AMENITY:
                        // Amenities are read through a new AmenityBll and checked with the same
                        // rules as rooms.
                        new AmenityBll(createDataAccessObj: true).GetAll().ForEach(a =>
                        {
                            if ((!a.LitAreas.ContainsKey(calctype)) || a.LitAreas[calctype].Result == null || a.LitAreas[calctype].Result[resindex] <= 0)
                            {
                                errorEntities.Add(a);
                            }
                        });
                        break;

                    case CalculationType.ADF:
                        uiBase.WindowBll.GetAll().ForEach( w => 
                        {
                            // ADF (upper) values for a window start at slot 6 of SkyComponents, so
                            // existing is slot 6 and proposed is slot 7.
                            if (w.SkyComponents[6+ resindex] <= 0)
                            {
                                errorEntities.Add(w);
                            }
                        });
                        break;

                    case CalculationType.VSC:
                        uiBase.WindowBll.GetAll().ForEach(w =>
                        {
                            // VSC uses the first two SkyComponents slots, so existing is slot 0
                            // and proposed is slot 1.
                            if (w.SkyComponents[resindex] <= 0)
                            {
                                errorEntities.Add(w);
                            }
                        });
                        break;


                    case CalculationType.APSH:
                        uiBase.WindowBll.GetAll().ForEach(w =>
                        {
                            // For APSH a window is flagged when either its summer or its winter
                            // value for the chosen group is zero or negative.
                            if (resindex == 0 && (w.SunlightSummerExisting <= 0 || w.SunlightWinterExisting <= 0))
                            {
                                errorEntities.Add(w);
                            }
                            else if (resindex == 1 && (w.SunlightSummerProposed <= 0 || w.SunlightWinterProposed <= 0))
                            {
                                errorEntities.Add(w);
                            }
                        });
                        break;
                }

                if (errorEntities.Count > 0)
                {
                    errorEntities.ForEach(r =>
                    {
                        // Every flagged entity is written to the log, whether or not the call is
                        // interactive.
                        Logger.Log($"No Results: {calctype} {group} {r.UniqueId}");
                    });

                    if(interactive)
                    {
                        message.Invoke($"\n{errorEntities.Count} entities have no or zero results for {calctype}.\nEntities will be highlighted. Check log for details.");
                        uiBase.EntityBll.HighLight(errorEntities);
                    }
                }
            }
            catch (System.Exception ex)
            {
                message.Invoke(ex.Message);
            }
            return errorEntities;
        }


        /// <summary>
        /// Opens DrasaVanLog.txt from the job folder in Notepad, or reports that it does not exist.
        /// It stops early when the UI base reports an initialisation error.
        /// </summary>
        [CommandMethod("SELLARIOLogFile")]
        public void OpenLogFile()
        {
            try
            {
                var entityUIBase = InitializeUIBase();
                if (FormHelper.HasInitializeError(entityUIBase, "SELLARIOLogFile"))
                {
                    return;
                }

                string logfile = Path.Combine(entityUIBase.WindowBll.DocumentJobFolder, "DrasaVanLog.txt");
                if (File.Exists(logfile))
                {
                    System.Diagnostics.Process.Start("notepad.exe", logfile);
                }
                else
                {

                    entityUIBase.EntityBll.DisplayMessage("The log file doesn't exist\n");
                }
            }
            catch (System.Exception ex)
            {
                acCurEd.WriteMessage(ex.Message);
            }
        }

        /// <summary>
        /// Opens the current document's job folder through FileHelper, after the same
        /// initialisation check.
        /// </summary>
        [CommandMethod("SELLARIOJobFolder")]
        public void OpenJobFolder()
        {
            try
            {
                var entityUIBase = InitializeUIBase();
                if (FormHelper.HasInitializeError(entityUIBase, "SELLARIOJobFolder"))
                {
                    return;
                }
                FileHelper.StartProcess(entityUIBase.EntityBll.DocumentJobFolder);
            }
            catch (System.Exception ex)
            {
                acCurEd.WriteMessage(ex.Message);
            }
        }

        /// <summary>
        /// Opens the settings folder from Helper.GetConfigFolder if it exists; otherwise writes a
        /// notice to the command line.
        /// </summary>
        [CommandMethod("SELLARIOConfigFolder")]
        public void OpenConfigFolder()
        {
            try
            {
                string configFolder = Helper.GetConfigFolder();
                if (Directory.Exists(configFolder))
                {
                    FileHelper.StartProcess(configFolder);
                }
                else
                {

                    acCurEd.WriteMessage("The settings folder doesn't exist\n");
                }
            }
            catch (System.Exception ex)
            {
                acCurEd.WriteMessage(ex.Message);
            }
        }


        /// <summary>
        /// Reads the link time stored in the PE header of the calling assembly's file. It loads the
        /// first 2048 bytes, reads the 32-bit offset of the PE header at position 60, then reads
        /// the seconds since 1 January 1970 at 8 bytes past that header. For example, a header
        /// offset of 128 puts the timestamp at byte 136.
        /// </summary>
        private DateTime RetrieveLinkerTimestamp()
        {
            string filePath = System.Reflection.Assembly.GetCallingAssembly().Location;
            const int c_PeHeaderOffset = 60;
            const int c_LinkerTimestampOffset = 8;
            byte[] b = new byte[2048];
            System.IO.Stream s = null;
            try
            {
                s = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                s.Read(b, 0, 2048);
            }
            finally
            {
                // The stream is closed in finally so the file handle is released even when the
                // read throws.
                if (s != null)
                {
                    s.Close();
                }
            }
            int i = System.BitConverter.ToInt32(b, c_PeHeaderOffset);
            int SecondsSince1970 = System.BitConverter.ToInt32(b, i + c_LinkerTimestampOffset);
            var dt = new DateTime(1970, 1, 1, 0, 0, 0);
            dt = dt.AddSeconds(SecondsSince1970);
            // The seconds count is UTC; adding the local UTC offset turns it into local time.
            dt = dt.Add(TimeZone.CurrentTimeZone.GetUtcOffset(dt));
            return dt;
        }
        /// <summary>
        /// Writes the product name, assembly version, company code, link date and company to the
        /// command line. The date uses the month-name format, e.g. "March 05, 2021".
        /// </summary>
        [CommandMethod("SELLARIOVersion")]
        public void SELLARIOVersion()
        {
            Assembly ass = System.Reflection.Assembly.GetExecutingAssembly();
            AssemblyCompanyAttribute oAssemblyCompanyAttribute = (AssemblyCompanyAttribute)System.Attribute.GetCustomAttribute(ass, typeof(AssemblyCompanyAttribute));
            AssemblyProductAttribute oAssemblyTitle = (AssemblyProductAttribute)System.Attribute.GetCustomAttribute(ass, typeof(AssemblyProductAttribute));
            System.Version v = ass.GetName().Version;
            var dt = RetrieveLinkerTimestamp();

            var compCode = GetCompanyCode();

            string msg = string.Format("{0}\n\nVersion: {1}\nCompany Code: {2}\nDate: {3}\nCompany: {4}\n",
                                                  oAssemblyTitle.Product,
                                                  v.ToString(),
                                                  compCode,
                                                  dt.ToString("MMMM dd, yyyy"),
                                                  oAssemblyCompanyAttribute.Company);

            acCurEd.WriteMessage(msg);
        }

        [CommandMethod("SELLARIOAbout")]
        public void SELLARIOAbout()
        {
            // If the about form is already open the command stops here instead of opening a second
            // one.
            if (UIHelper.IsFormOpen("AboutFrm", true))
            {
                return;
            }
            Form transAboutForm = new AboutFrm();
            ShowForm(transAboutForm);
        }

        /// <summary>
        /// Returns the company code for the version message. A companyCode.txt file in the global
        /// config folder takes priority; without it the CompanyCode value is read from a per-user
        /// registry key under the application's Updater subkey. Any exception is logged and gives
        /// an empty code.
        /// </summary>
        private string GetCompanyCode()
        {
            string codeActiveNow = string.Empty;
            try
            {
                string companyCodeFile = Path.Combine(BridaNex.Helper.GetConfigGlobalFolder(),"companyCode.txt") ;
                if (File.Exists(companyCodeFile))
                {
                    // Text from the file is trimmed, so "Default" followed by a newline becomes
                    // "Default" and is then cleared below.
                    codeActiveNow = File.ReadAllText(companyCodeFile).Trim();
                }
                else
                {

                    string key = @"SOFTWARE\SELLARIO Survey Software Ltd\" + BridaNex.Helper.ApplicationName + @"\Updater";
                    // CreateSubKey opens the key, creating it when it is missing.
                    RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(key);

                    System.Console.WriteLine("key: " + registryKey);
                    if (registryKey != null)
                        codeActiveNow = (string)registryKey.GetValue("CompanyCode");
                    registryKey.Close();
                }
            }
            catch (System.Exception ex)
            {
                Logger.Log("Could not get company code used on last update" + ex.Message);
                codeActiveNow = "";
            }

            // Blank codes and "default" in any letter case both come back as an empty string, e.g.
            // "DEFAULT" gives "".
            codeActiveNow = (string.IsNullOrWhiteSpace(codeActiveNow) || codeActiveNow.ToLower() == "default") ? string.Empty : codeActiveNow;
            return codeActiveNow;
        }

        #region Help
        /// <summary>
        /// Opens the knowledge base through Helper; failures are written to the command line.
        /// </summary>
        [CommandMethod("SELLARIOHelp")]
        public void SELLARIOHelp()
        {
            try
            {
                Helper.OpenKnowledgeBase();
            }
            catch (System.Exception ex)
            {
                acCurEd.WriteMessage(ex.Message);
            }
        }
        #endregion



        /// <summary>
        /// Reports whether Excel is installed by checking whether the "Excel.Application" COM
        /// ProgID resolves to a type.
        /// </summary>
        [CommandMethod("ExcelInstalled")]
        public void TestCmd()
        {
            try
            {
                if (Type.GetTypeFromProgID("Excel.Application") == null)
                {
                    System.Windows.Forms.MessageBox.Show("Excel isn't installed.");
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Excel is installed.");
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }




        /// <summary>
        /// Loads a group's model into calBll.Raytracer.Scene and returns through shiftcoordL the
        /// translation between drawing and scene coordinates. In facade mode the group comes from
        /// grp; otherwise the user is asked for it. It returns true only when the model file was
        /// read and the scene was built.
        /// </summary>
        private bool LoadModel(CalculationBll calBll, string briroliafolder, out LightVector shiftcoordL, out ModelDetails md, ZENVELORBase uiBase, bool facade = false, GROUPS grp = GROUPS.EXISTING)
        {
            // md starts as null, so a cancelled prompt or missing file leaves it null for the
            // caller.
            md = null;
            try
            {
                string assetFolder = Path.Combine(briroliafolder, "Assets");

                Point3D shiftcoord = uiBase.GetTranslationPoint();
                // The shift is set before any prompt, so the early false returns still hand back
                // the real translation point.
                shiftcoordL = shiftcoord.ToLightVector();

                bool keepgo = true;

                string grpwanted = string.Empty;

                if (!facade)
                {
                    grpwanted = uiBase.EntityBll.GetUserOptions("Group?", new[] { "Proposed", "Existing" });
                    keepgo = grpwanted != string.Empty;
                }
                else
                {
                    grpwanted = grp.ToString();
                }

                // Covers a cancelled prompt, which returns an empty string, and any blank group
                // name.
                if (string.IsNullOrWhiteSpace(grpwanted))
                {
                    return false;
                }

                AccelarateIntersect scene = null;
                if (keepgo)
                {
                    // The model for each group is read from "<group>.MDS" in the job's Assets
                    // folder, for example "PROPOSED.MDS".
                    string grdmeta = Path.Combine(assetFolder, grpwanted.ToUpper() + ".MDS");
                    // The file is read with ProtoBufHelper; a null result is reported as no grid
                    // files.
                    md = ProtoBufHelper.DeSerializeX<ModelDetails>(grdmeta);

                    if (md == null)
                    {

                        acCurEd.WriteMessage("No grid files available.");
                        return false;
                    }

                    if (calBll.Raytracer == null)
                    {
                        // A raytracer is created only when the calculation has none, so the scene
                        // has somewhere to be stored.
                        calBll.Raytracer = new DravoVan.BusinessLayer.Calculation.RayBriroliaRender(null, 0, 0);
                    }


                    AccelerateBll accelBll = new AccelerateBll();
                    // AssetDir is set on the model before LoadScene receives it.
                    md.AssetDir = assetFolder;
                    scene = accelBll.LoadScene(md, true);
                    calBll.Raytracer.Scene = scene;
                    // The default light is enabled only after the new scene has been assigned to
                    // the raytracer.
                    accelBll.EnableDefaultLight(calBll.Raytracer.Scene);
                    
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                acCurEd.WriteMessage(ex.Message);
            }
            // Only reached after an exception; the out parameter must still be assigned, so it is
            // set to the zero shift.
            shiftcoordL = Point3D.Zero.ToLightVector();
            return false;
        }

    }
}
