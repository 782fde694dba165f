/*
 * Creates the ISolidResults for a calculation type and regulation by building a class name and
 * resolving it by reflection in this namespace.
 */
using BridaNex;
using DrasaVan.BusinessLayer.Results;
using System;

namespace DrasaVan.BusinessLayer.Results
{
    public class SolidResultsFactory
    {
        public static ISolidResults GetInstance(Helper.CalculationType calcType, Helper.Regulations regulation)
        {
            try
            {
                string className = calcType.ToString();
                if (calcType == Helper.CalculationType.SDA || calcType == Helper.CalculationType.SDAES)
                {
                    // Only SDA and SDAES names carry the regulation; for example, SDA with
                    // BS_EN17037 gives SDABS_EN17037Results.
                    className += regulation.ToString();
                }
                Type type = Type.GetType($"DrasaVan.BusinessLayer.Results.{className}Results");
                if (type != null)
                {
                    return Activator.CreateInstance(type) as ISolidResults;
                }
            }
            catch (Exception)
            {

            }
            // Reached when no type matches or creation throws; a type that does not implement
            // ISolidResults yields null through the as cast above.
            return null;
        }
    }
}
