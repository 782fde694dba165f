/*
 * Defines the SOLMBS AutoCAD command, which asks on the command line whether the model is scaled
 * to meters and whether to convert only a selected section, then runs the conversion. StartApp
 * puts a new ConvertWindow and ConvertRoom into the two fields, so each run starts from fresh
 * objects. It calls them in a fixed order: initialise, shifted-coordinate check, optional manual
 * selection, selection and block conversion, addresses and labels, and registration last. A failed
 * check or a manual selection result other than "ok" ends the run early.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Core = Autodesk.AutoCAD.ApplicationServices.Core;

namespace Converter
{
    public class Main
    {
        /// <summary>
        /// Set anew on each StartApp call and used only within that call's sequence.
        /// </summary>
        private ConvertWindow registerWin;
        private ConvertRoom registerRm;
        
        [CommandMethod("SOLMBS")]
        public void StrtConvert()
        {
            BridaNex.Helper.SetDefaultThreadNumberDecimalSeparator();
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;
          
            PromptIntegerOptions opt = new PromptIntegerOptions("");
            opt.Message = "\nIs the model scaled to meters ";
            opt.Keywords.Add("Yes");
            opt.Keywords.Add("No");
            opt.Keywords.Default = "No";
            opt.AllowNone = true;

            //prompt the user for input opt into i
            Autodesk.AutoCAD.EditorInput.PromptIntegerResult i = doc.Editor.GetInteger(opt);

            // Only a keyword answer is acted on; pressing Enter (status None), typing an integer
            // or cancelling ends the command with no message.
            if (i.Status == PromptStatus.Keyword)
            {
                // Answers are compared after trimming and upper-casing, so a typed "yes" matches
                // "YES".
                if (i.StringResult.Trim().ToUpper() == "YES")
                {
                    PromptIntegerOptions xpt = new PromptIntegerOptions("\nDo you want to select section of the model to convert ");
                    xpt.Keywords.Add("Yes");
                    xpt.Keywords.Add("No");
                    xpt.Keywords.Default = "No";
                    xpt.AllowNone = true;

                    //prompt the user for input
                    Autodesk.AutoCAD.EditorInput.PromptIntegerResult z = doc.Editor.GetInteger(xpt);

                    // Pressing Enter with AllowNone set gives status None, not the default
                    // keyword, so None takes the default "No" and the whole model is converted.
                    if (z.Status == PromptStatus.Keyword || z.Status == PromptStatus.None)
                    {
                        bool qq = false;
                        // qq becomes true only for the Yes keyword; No or Enter leaves it false.
                        if (z.Status == PromptStatus.Keyword && z.StringResult.Trim().ToUpper() == "YES")
                        {
                            qq = true;
                        }
                        else if (z.Status == PromptStatus.Keyword && z.StringResult.Trim().ToUpper() == "NO")
                        {
                            qq = false;
                        }
                        StartApp(qq, ed);

                    }
                }
                if (i.StringResult.Trim().ToUpper() == "NO")
                {
                    ed.WriteMessage("\nPlease scale model before running converter");
                }
            }
        }

        /// <summary>
        /// selectSection adds the manual selection step; ed is used only for the sample-point error
        /// message.
        /// </summary>
        public void StartApp(bool selectSection,Editor ed)
        {
            

            registerWin = new ConvertWindow();
            registerRm = new ConvertRoom();

            registerWin.InitialiseConverter();

            // set shifted coords test
            if (!registerRm.SetShiftCoord())
            {
                ed.WriteMessage("Cannot get a sample point for large coordinate test. Check whether the model has EXISTING/PROPOSED/SURROUNDING group");
                return;
            }

            if (selectSection) //means user selected Yes to converting specific model section
            {
                // Any result other than exactly "ok" stops the run silently, before the selection
                // steps.
                if (registerWin.ManualSelection() != "ok")
                {
                    
                    return;
                }
            }
            registerWin.SelectSpecificObject();
            registerWin.SelectPoints();
            registerWin.SelectBlocks();
            registerWin.ConvertBlocks();


            registerWin.SelectAddresses();
            registerWin.SelectLabels();
            registerWin.Address();


            // foundAddress is read after Address(); when it is false the run ends without
            // registering anything and without a message.
            if (registerWin.foundAddress)
            {
                registerWin.Register();
                registerWin.SortedBuildingListFile();
                registerRm.Register();
            }
            
        }
    }
}
