/*
 * Picks and builds the sky luminance model for a calculation. GetByCalcType maps a calculation
 * type, a sky type and a surface orientation to a Diagram_Type. CreateByDiagramType turns such a
 * type into a SkyIlluminance of a given pixel size. CreateBySkyType instead builds one for a place
 * and local time, after working out the sun's position with SunLocation. All three methods are
 * static and share no state.
 */
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.DataAccessLayer.Framework;
using System;

namespace DrasaVan.BusinessLayer.DiagramType
{
    public class SkyIlluminanceFactory
    {
        public static SkyIlluminance CreateByDiagramType(Diagram_Type code, int width, int height, double zenithRadiance = 1)
        {
            SkyIlluminance result = null;

            switch (code)
            {
                case Diagram_Type.HORIZONTAL_OVERCAST:
                    result = new HorizontalOvercast(width, height);
                    // Only the four horizontal and vertical types get this call here; the two
                    // oblique types are returned without it.
                    result.LoadBriroliaPixelToHaVaArray();
                    break;
                case Diagram_Type.HORIZONTAL_UNIFORM:
                    result = new HorizontalUniform(width, height);
                    result.LoadBriroliaPixelToHaVaArray();
                    break;
                case Diagram_Type.VERTICAL_OVERCAST:
                    result = new VerticalOvercast(width, height);
                    result.LoadBriroliaPixelToHaVaArray();
                    break;
                case Diagram_Type.VERTICAL_UNIFORM:
                    result = new VerticalUniform(width, height);
                    result.LoadBriroliaPixelToHaVaArray();
                    break;
                case Diagram_Type.OBLIQUE_UNIFORM:
                    result = new ObliqueUniform(width, height);
                    break;
                case Diagram_Type.OBLIQUE_OVERCAST:
                    result = new ObliqueOvercast(width, height);
                    break;
                case Diagram_Type.CLEAR_SKYMAP:
                    // CLEAR_SKYMAP throws here, although GetByCalcType can return it for a clear
                    // sky; so does any type without a case.
                    throw new NotImplementedException();
                default:
                    throw new System.NotImplementedException(string.Format("{0} is not impelemented.", code));
            }
            // Applied after the switch, so every type built here, oblique ones included, gets the
            // caller's zenith radiance, or 1 when none is given.
            result.ZenithRadiance = zenithRadiance;
            result.DiagramType = code;

            return result;
        }

        public static Diagram_Type GetByCalcType(CalculationType calcType, SkyType sky, Vector orientation)
        {
            switch (calcType)
            {
                case CalculationType.ARU_XT2:
                case CalculationType.ARV_XT2:
                case CalculationType.Arver_Arup:
                case CalculationType.Arver_Arup_3_Point:
                case CalculationType.Arver_Internal_Relief:
                case CalculationType.Arver_Internal:
                case CalculationType.SUNATPOINT:
                case CalculationType.SUNATPOINT_AREA:
                case CalculationType.VIEWSUN:
                case CalculationType.DEWPOINT:
                case CalculationType.APSH:
                case CalculationType.SE:
                case CalculationType.SENSIBLETEMPERATURE:
                case CalculationType.WINDSFORFACADE:
                case CalculationType.SUNPATH:
                case CalculationType.VSC:
                case CalculationType.ADF:

                    // Tested in this order, so a vector for which IsHorizontal is true gives
                    // HORIZONTAL_OVERCAST even if IsSlope would also hold. Anything neither
                    // horizontal nor sloped is treated as vertical, and the sky type is ignored.
                    if (orientation.IsHorizontal())
                        return Diagram_Type.HORIZONTAL_OVERCAST;
                    else if (orientation.IsSlope())
                        return Diagram_Type.OBLIQUE_OVERCAST;
                    else
                        return Diagram_Type.VERTICAL_OVERCAST;
                case CalculationType.TALDETEC_External_Surface:

                    // Only vertical is told apart from everything else here; a sky other than
                    // overcast or uniform reaches the break and then the exception at the end.
                    if (orientation.IsVertical())
                    {
                        if (sky == SkyType.Overcast)
                            return Diagram_Type.VERTICAL_OVERCAST;
                        else if (sky == SkyType.UNIFORM)
                            return Diagram_Type.VERTICAL_UNIFORM;
                    }
                    else
                    {
                        if (sky == SkyType.Overcast)
                            return Diagram_Type.HORIZONTAL_OVERCAST;
                        else if (sky == SkyType.UNIFORM)
                            return Diagram_Type.HORIZONTAL_UNIFORM;
                    }
                    break;

                // These always give HORIZONTAL_UNIFORM, whatever the sky or orientation.
                case CalculationType.Matts_Method:
                case CalculationType.Standard_IN:
                case CalculationType.Autocad_IN:
                    return Diagram_Type.HORIZONTAL_UNIFORM;

                case CalculationType.Test:
                case CalculationType.UKE_BREEAM_NSH:
                case CalculationType.UVa_XT2:
                case CalculationType.VRE_XT2:

                    // Orientation is ignored here; a clear sky gives CLEAR_SKYMAP, which
                    // CreateByDiagramType does not build.
                    if (sky == SkyType.Overcast)
                        return Diagram_Type.HORIZONTAL_OVERCAST;
                    else if (sky == SkyType.UNIFORM)
                        return Diagram_Type.HORIZONTAL_UNIFORM;
                    else if (sky == SkyType.Clear)
                        return Diagram_Type.CLEAR_SKYMAP;
                    break;
            }
            // Reached by any calculation type without a case, and by sky types that the cases
            // above don't match.
            throw new Exception("Get diagram type: no type not found.");
        }

        public static SkyIlluminance CreateBySkyType(SkyType sky, double longtitude, double latitude, double timezone, DateTime localDateTime, string skymapFilepath = "", double zenithRad = -1)
        {
            SkyIlluminance result = null;

            SunLocation sunlocation = new SunLocation("", longtitude, latitude, timezone);
            sunlocation.CalcSolarPositionAndIrradiance(longtitude, latitude, timezone, localDateTime, sky);
            // The default of -1 keeps the zenith radiance that SunLocation computed; any value
            // above -1, including 0, replaces it.
            if (zenithRad > -1)
                sunlocation.ZenithRadiance = zenithRad;

            // Overcast and uniform skies are built with a 0 by 0 size. Clear and programmed skies
            // share ObliqueClear, which is fed the sun's normal irradiance, altitude and position.
            if (sky == SkyType.Overcast)
                result = new HorizontalOvercast(0, 0);
            else if (sky == SkyType.UNIFORM)
                result = new HorizontalUniform(0, 0);
            else if (sky == SkyType.Clear || sky == SkyType.PROGRAMMED)
                result = new ObliqueClear(sunlocation.SunNormalIrradiance, sunlocation.SolarAltitude, sunlocation.SolarPosition, localDateTime);
            else if (sky == SkyType.TREGENZA)
                result = new TregenzaSky();
            else if (sky == SkyType.HIGHRES_SKYMAP)
                result = new SkyMap(skymapFilepath);

            // ZenithRadiance is read back from sunlocation, so an override given in zenithRad
            // reaches the model; SolarDetails keeps the whole SunLocation.
            result.SkyDistributionType = sky;
            result.ZenithRadiance = sunlocation.ZenithRadiance;
            result.SolarDetails = sunlocation;
            return result;
        }
    }
}
