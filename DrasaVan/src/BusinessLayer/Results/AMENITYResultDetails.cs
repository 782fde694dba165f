/*
 * Result details holding an amenity area and existing and proposed lit-area percentages.
 */
namespace DrasaVan.BusinessLayer.Results
{
	public class AMENITYResultDetails : ResultDetails
    {
        public double amenityArea;
        public double litAreaExPercent;
        public double litAreaPrPercent;
    }
}
