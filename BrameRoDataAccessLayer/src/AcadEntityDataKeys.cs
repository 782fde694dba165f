/*
 * Names the dictionary keys shared by entity data; it is abstract with a protected constructor, so
 * it only serves as a base for key classes.
 */
namespace BrameRo.DataAccessLayer
{
    internal abstract class AcadEntityDataKeys
    {
        protected AcadEntityDataKeys()
        {
        }


        public static readonly string XData = "XData";

        public static readonly string TextsHandle = "TextsHandle";

        public static readonly string SolidHandle = "SolidHandle";

        public static readonly string CalcValues = "CalcValues";

    }
}
