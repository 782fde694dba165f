/*
 * Holds the save-a-copy form's target path and name, plus flags that choose which parts of the
 * project are copied.
 */
namespace ZENVELOR.CommonForms.Model
{
    public class SaveProjectCopyModel
    {
        public string FilePath { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// All five copy flags start as true, so a copy includes everything unless the user clears
        /// a flag.
        /// </summary>
        public bool IsCopyProjectSetting { get; set; } = true;

        public bool IsCopyMaterialSetting { get; set; } = true;

        public bool IsCopyFacade { get; set; } = true;

        public bool IsCopyResult { get; set; } = true;

        public bool IsCopyOtherSetting { get; set; } = true;
    }
}
