/*
 * Adds to the shared error list in context each amenity or window whose result for the current
 * calculation is missing or not above zero. The caller must set context and resindex before any
 * check, since resindex picks the result slot read.
 */
using DrasaVan.DataAccessLayer.Framework;

namespace BraneNo.Autocad
{
    public partial class AutocadCommand
    {
        private sealed partial class NoResultsCheck
        {
            internal (BridaNex.Helper.CalculationType calctype, System.Collections.Generic.List<ComputableEntity> errorEntities) context;
            internal int resindex;

            internal void CheckAmenityLitArea(Amenity amenity)
            {
                // The tests short-circuit in order, so a missing calculation type or a null Result
                // flags the amenity before any lookup or index could throw.
                if (!amenity.LitAreas.ContainsKey(context.calctype)
                    || amenity.LitAreas[context.calctype].Result == null
                    || amenity.LitAreas[context.calctype].Result[resindex] <= 0d)
                {
                    context.errorEntities.Add(amenity);
                }
            }

            internal void CheckWindowReflectedComponent(Window window)
            {
                // Reflected values sit six slots after the sky values for the same resindex, so
                // resindex 1 reads slot 7.
                if (window.SkyComponents[6 + resindex] <= 0d)
                {
                    context.errorEntities.Add(window);
                }
            }

            internal void CheckWindowSkyComponent(Window window)
            {
                if (window.SkyComponents[resindex] <= 0d)
                {
                    context.errorEntities.Add(window);
                }
            }

            internal void CheckWindowSunlight(Window window)
            {
                // resindex 0 tests the existing summer and winter values and 1 the proposed ones;
                // any other resindex flags nothing.
                if (resindex == 0 && (window.SunlightSummerExisting <= 0f || window.SunlightWinterExisting <= 0f))
                {
                    context.errorEntities.Add(window);
                    return;
                }
                if (resindex == 1 && (window.SunlightSummerProposed <= 0f || window.SunlightWinterProposed <= 0f))
                {
                    context.errorEntities.Add(window);
                }
            }
        }
    }
}
