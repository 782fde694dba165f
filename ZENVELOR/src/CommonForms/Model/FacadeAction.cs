/*
 * Whether a facade edit adds a face or removes one.
 */
using System.Drawing;
using System.Windows.Forms;
using Point = System.Drawing.Point;

namespace ZENVELOR.CommonForms.Model
{
    public enum FacadeAction
    {
        AddFace,
        RemoveFace
    }
}
