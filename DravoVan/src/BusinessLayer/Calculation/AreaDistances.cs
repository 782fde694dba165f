/*
 * Two plain data holders: AreaDistances carries six areas, four shortest distances, one shortest
 * distance and its band, with arrays made only on request; ViewRoomResult holds nothing.
 */
namespace DravoVan.BusinessLayer.Calculation
{
    public class AreaDistances
    {
        public double[] areas;
        public double[] shortestDists;
        public double Shortestdistance;
        public int ShortestdistBand;

        public AreaDistances(bool initArrays)
        {
            if (initArrays)
            {
                areas = new double[6];
                shortestDists = new double[4];
            }
        }
    }

    public class ViewRoomResult
    {
        public ViewRoomResult()
        { }
    }

}
