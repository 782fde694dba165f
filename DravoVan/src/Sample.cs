/*
 * Holds a two-dimensional sample as a pair of double coordinates.
 */
namespace DravoVan
{
    public struct Sample
    {
        public double X, Y;
    }
}
