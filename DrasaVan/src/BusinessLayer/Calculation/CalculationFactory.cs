/*
 * Builds calculation engines and helpers by reflection. CreateCalculation loads the raytrace
 * assembly from the installation folder, and also the native wrapper for GPU rendering. It then
 * maps each calculation type to a class name and constructor arguments, and any unlisted type
 * throws NotImplementedException. GetHelperInstance looks for a helper class named after the
 * calculation type and falls back to the plain CalculationHelper.
 */
namespace DrasaVan.BusinessLayer.Calculation
{
	using System;
	using System.Reflection;
	using System.IO;

	using BridaNex;
	using static BridaNex.Helper;

	using DrasaVan.DataAccessLayer.Framework;

	public class CalculationFactory
    {
        public static CalculationBll CreateCalculation(RenderingMethod renderCode, CalculationType calcType, Regulations regulation, int width, int height, RaytracingMethod raytracingMethod = RaytracingMethod.None, bool viewFalsecolor = false, bool newShadow = false, LocationDetails locationInfo = default(LocationDetails), DateTime localTime = default(DateTime), int sga_ViewsPerPoint = 6)
        {
			string dll = "DravoVan.dll";
			string cliDll = "MBSGPUNativeWrapper.dll";
			string path = Helper.GetInstallationFolder();
			// Only the GPU rendering method takes engine types from the native wrapper; every
			// other method uses the managed raytrace types.
			bool useMBSGPUNative = renderCode == RenderingMethod.GPU;

			// The managed engine types are read from this executable in the installation folder.
			dll = "DravoVan.exe";

			CalculationBll calc;
			Type calcType2;

			Assembly dllRaytrace = null, dllCLI = null;
			// LoadFile throws if the file is absent, so a missing assembly fails here, before any
			// type lookup.
			dllRaytrace = Assembly.LoadFile(Path.Combine(path, dll));
			if (useMBSGPUNative)
			{
				dllCLI = Assembly.LoadFile(Path.Combine(path, cliDll));
			}
			
			switch (calcType)
			{
				case CalculationType.SHADOW:
					// Passing true makes GetType throw when the name is not found, so a wrong name
					// fails here instead of yielding null.
					calcType2 = dllRaytrace.GetType("DravoVan.BusinessLayer.Calculation.RayShadowCalc", true);
					// The argument array must match a public constructor of the target type in
					// count and order, or Activator throws.
					calc = Activator.CreateInstance(calcType2, new object[] { width, height, newShadow }) as CalculationBll;
					break;
				case CalculationType.PointInTime:
					calcType2 = dllRaytrace.GetType("DravoVan.BusinessLayer.Calculation.PointInTimeCalc", true);
					// PointInTime takes no image size. It gets the raytracing method, the location
					// and the local time instead.
					calc = Activator.CreateInstance(calcType2, new object[] { raytracingMethod, locationInfo, localTime }) as CalculationBll;
					break;
				case CalculationType.SUNPATH:
					calcType2 = dllRaytrace.GetType("DravoVan.BusinessLayer.Calculation.RaySunpathCalc", true);
					calc = Activator.CreateInstance(calcType2, new object[] { width, height }) as CalculationBll;
					break;
				case CalculationType.VIEWCONTRIBUTION:
				case CalculationType.View:
					calcType2 = dllRaytrace.GetType("DravoVan.BusinessLayer.Calculation.RayViewCalc", true);
					calc = Activator.CreateInstance(calcType2, new object[] { width, height, viewFalsecolor }) as CalculationBll;
					break;
				case CalculationType.SolarRadiation:
					calcType2 = dllRaytrace.GetType("DravoVan.BusinessLayer.Calculation.SolarRadiationCalc", true);
					// SolarRadiation does not use the raytracingMethod argument; it always passes
					// path tracing.
					calc = Activator.CreateInstance(calcType2, new object[] { RaytracingMethod.PathTracing }) as CalculationBll;
					break;
				case CalculationType.Sunlight:
				case CalculationType.AMENITY:
					// Sunlight and AMENITY share one engine, chosen by the rendering method.
					if (useMBSGPUNative)
                    {
						calcType2 = dllCLI.GetType("CLI.AmenityCalculation");
					}
					else
                    {
						calcType2 = dllRaytrace.GetType("DravoVan.BusinessLayer.Calculation.RayAmenityCalc", true);
					}
					calc = Activator.CreateInstance(calcType2, new object[] { width, height }) as CalculationBll;
					break;
				case CalculationType.Daylight:
				case CalculationType.SkyView:
				case CalculationType.CostFunction:
				case CalculationType.ROL:
				case CalculationType.DD:
					if (useMBSGPUNative)
					{
						calcType2 = dllCLI.GetType("CLI.ROLCalculation");
					}
					else
					{
						calcType2 = dllRaytrace.GetType("DravoVan.BusinessLayer.Calculation.RaySFCalc", true);
					}
					calc = Activator.CreateInstance(calcType2, new object[] { width, height }) as CalculationBll;
					break;
				case CalculationType.SUNATPOINT:
				case CalculationType.SUNATPOINT_AREA:
				case CalculationType.VIEWSUN:
				case CalculationType.VSC:
				case CalculationType.Radiance:
				case CalculationType.ManualCalculationPoint:
				case CalculationType.UTSI:
					if (useMBSGPUNative)
					{
						calcType2 = dllCLI.GetType("CLI.VSCCalculation");
					}
					else
					{
						calcType2 = dllRaytrace.GetType("DravoVan.BusinessLayer.Calculation.RaySCCalc", true);
					}
					calc = Activator.CreateInstance(calcType2, new object[] { width, height }) as CalculationBll;
					break;
				case CalculationType.DEWPOINT:
				case CalculationType.ADF:
					if (useMBSGPUNative)
					{
						calcType2 = dllCLI.GetType("CLI.ADFCalculation");
					}
					else
					{
						calcType2 = dllRaytrace.GetType("DravoVan.BusinessLayer.Calculation.RayADFCalc", true);
					}
					calc = Activator.CreateInstance(calcType2, new object[] { width, height }) as CalculationBll;
					break;
				case CalculationType.APSH:
				case CalculationType.SE:
				case CalculationType.SENSIBLETEMPERATURE:
				case CalculationType.WINDSFORFACADE:
					if (useMBSGPUNative)
					{
						calcType2 = dllCLI.GetType("CLI.APSHCalculation");
					}
					else
					{
						calcType2 = dllRaytrace.GetType("DravoVan.BusinessLayer.Calculation.RayAPSHCalc", true);
					}
					calc = Activator.CreateInstance(calcType2, new object[] { width, height }) as CalculationBll;
					break;
				case CalculationType.DaylightFactor:
				case CalculationType.DF_FACADE:
				case CalculationType.DF:
				case CalculationType.ROLDF:
				case CalculationType.ILLUMINANCE:
					if (useMBSGPUNative)
					{
						calcType2 = dllCLI.GetType("CLI.DFCalculation");
					}
					else
					{
						calcType2 = dllRaytrace.GetType("DravoVan.BusinessLayer.Calculation.DaylightFactorCalc", true);
					}

					// The daylight factor engines also receive the regulation as a third argument.
					calc = Activator.CreateInstance(calcType2, new object[] { width, height, regulation }) as CalculationBll;
					break;
				case CalculationType.SDA:
					if (useMBSGPUNative)
					{
						calcType2 = dllCLI.GetType("CLI.SDACalculation");
					}
					else
					{
						calcType2 = dllRaytrace.GetType("DravoVan.BusinessLayer.Calculation.ClimateDaylightCalc", true);
					}

					// In managed mode SDA, DAYLIGHT_BREEAM/DI and UDI all resolve to
					// ClimateDaylightCalc, so each also passes calcType as a fourth argument.
					calc = Activator.CreateInstance(calcType2, new object[] { width, height, regulation, calcType }) as CalculationBll;
					break;
				case CalculationType.DAYLIGHT_BREEAM:
				case CalculationType.DI:
					if (useMBSGPUNative)
					{
						calcType2 = dllCLI.GetType("CLI.DIBREEAMCalculation");
					}
					else
					{
						calcType2 = dllRaytrace.GetType("DravoVan.BusinessLayer.Calculation.ClimateDaylightCalc", true);
					}

					calc = Activator.CreateInstance(calcType2, new object[] { width, height, regulation, calcType }) as CalculationBll;
					break;
				case CalculationType.UDI:

					if (useMBSGPUNative)
					{
						calcType2 = dllCLI.GetType("CLI.UDICalculation");
					}
					else
					{
						calcType2 = dllRaytrace.GetType("DravoVan.BusinessLayer.Calculation.ClimateDaylightCalc", true);
					}

					calc = Activator.CreateInstance(calcType2, new object[] { width, height, regulation, calcType }) as CalculationBll;
					break;
				case CalculationType.ASE:
					if (useMBSGPUNative)
					{
						calcType2 = dllCLI.GetType("CLI.ASECalculation");
					}
					else
					{
						calcType2 = dllRaytrace.GetType("DravoVan.BusinessLayer.Calculation.RayASECalc", true);
					}

					calc = Activator.CreateInstance(calcType2, new object[] { width, height, regulation, calcType }) as CalculationBll;
					break;
				case CalculationType.DF_SG_AMENITY:
				case CalculationType.SGA:
					if (useMBSGPUNative)
					{
						calcType2 = dllCLI.GetType("CLI.SGACalculation");
					}
					else
					{
						calcType2 = dllRaytrace.GetType("DravoVan.BusinessLayer.Calculation.RaySGACalc", true);
					}

					// SGA engines also take the number of views per point, which defaults to 6.
					calc = Activator.CreateInstance(calcType2, new object[] { width, height, regulation, calcType, sga_ViewsPerPoint}) as CalculationBll;
					break;
				default:
					throw new NotImplementedException("CalculationBll Factory: " + calcType.ToString());
            }

            // The as cast yields null when the created object is not a CalculationBll, and that
            // case throws the same way an unknown type does.
            if (calc == null) throw new NotImplementedException("CalculationBll Factory: " + calcType.ToString());
			// CalcType is set on every engine. Where one class serves several types, the engine
			// still reports the type that was requested, and SE's header reads that value.
			calc.CalcType = calcType;
            return calc;
        }

		public static CalculationHelper GetHelperInstance(CalculationType calctype, CalculationBll calcObj)
		{
			// The name is built from the enum value, for example AMENITY gives AMENITYCalcHelper
			// and SE gives SECalcHelper. A type with no matching class gets the base helper, and a
			// matching class needs a constructor taking one CalculationBll.
			Type type = Type.GetType($"DrasaVan.BusinessLayer.Calculation.{calctype}CalcHelper");
			return type == null ? new CalculationHelper(calcObj) : (CalculationHelper)Activator.CreateInstance(type, calcObj);
		}
	}
}
