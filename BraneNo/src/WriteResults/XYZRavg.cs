// Missing from the shipped files: the positions WriteResultsAMENITY and WriteResultsClimate read
// in Room.GetContourArrayIndex's array (index 0: the contour faces, 1: the ids of the faces drawn).
namespace BraneNo.WriteResults
{
    internal enum XYZRavg
    {
        ALL = 0,
        X = 1,
    }
}
