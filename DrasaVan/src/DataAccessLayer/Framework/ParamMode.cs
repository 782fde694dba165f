/*
 * Flags enum in which All combines the GMOnly and VLTOnly bits.
 */
using System;

namespace DrasaVan.DataAccessLayer.Framework
{
    [Flags]
    public enum ParamMode
    {
        None = 0,
        GMOnly = 1,
        VLTOnly = 2,
        All = GMOnly | VLTOnly
    }
}
