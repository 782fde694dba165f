/*
 * Small enums for the analysis subject, the setup source and a choice among three cities.
 */
namespace ZENVELOR
{
    public enum AnalysisType
    {
        Proposed = 0,
        Neighbour
    }

    public enum SetupSettingType
    {
        Import=0,
        Manual
    }

    public enum TALDETECLocation
    {
        London=0,
        Manchester,
        Edinburgh
    }
}
