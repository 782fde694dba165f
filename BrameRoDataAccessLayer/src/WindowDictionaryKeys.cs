/*
 * Defines the window dictionary key names and groups them into the full window key list and
 * single-key lists for text and solid handles.
 */
using System.Collections.Generic;

namespace BrameRo.DataAccessLayer
{
    internal class WindowDictionaryKeys : AcadEntityDataKeys
    {
        public WindowDictionaryKeys() { }

        public static readonly int XDataSize = 29;

        public static readonly string SCHEME_1 = "SCHEME_1";

        public static readonly string RoomsHandle = "RoomsHandle";

        public static readonly string CalcPointHandle = "CalcPointHandle";

        /// <summary>
        /// SCHEME_1, RoomsHandle and CalcPointHandle are declared here, while the other three keys
        /// come from AcadEntityDataKeys.
        /// </summary>
        public static readonly List<string> AllWindowKeys = new List<string>()
        {
            SCHEME_1, TextsHandle, RoomsHandle, SolidHandle, CalcPointHandle, CalcValues
        };

        public static readonly List<string> TextKeys = new List<string>()
        {
            TextsHandle
        };

        public static readonly List<string> SolidKeys = new List<string>()
        {
            SolidHandle
        };
    }
}
