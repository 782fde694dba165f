/*
 * Holds the project setup form's input: rendering method, analysis type, climate file choice,
 * location, and import options for existing settings.
 */
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Settings;
using System.Collections.Generic;

namespace ZENVELOR.CommonForms.Model
{
    public class ProjectSetupModel
    {
        public RenderingMethod SelectedRenderingMethod { get; set; }

        public AnalysisType SelectedAnalysisType { get; set; }

        /// <summary>
        /// As a dictionary, each climate file key can appear only once.
        /// </summary>
        public Dictionary<string, string> ClimateFiles { get; set; }

        public string SelectedClimateFile { get; set; }

        public IEnumerable<TALDETECLocation> Locations { get; set; }

        public TALDETECLocation SelectedLocation { get; set; }

        public string ProjectName { get; set; }

        public string ProjectNo { get; set; }

        /// <summary>
        /// This default and CustomMessage give the form text to show before the user does anything.
        /// </summary>
        public string SelectedFileText { get; set; } = "No Files Choosen";

        public string CustomMessage { get; set; } = "Set up your project.";

        public bool ImportProjectXml { get; set; }

        public bool ImportMaterialXml { get; set; }

        public bool ImportOtherSettings { get; set; }

        /// <summary>
        /// Sets whether SelectedLocation is used for the project.
        /// </summary>
        public bool UseTaldetecLocation { get; set; }
    }
}
