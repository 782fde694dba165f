namespace ZENVELOR
{
    /// <summary>
    /// Same members as ZENVELOR.CommonForms.GPUDlgFuncs; keep both lists in the same order.
    /// </summary>
    public enum GPUDlgFuncs
    {
        Camera,
        Tonemapper,
        Material,
        Sky,
        Layer,
        General,
        Snapshot,
        Play,
        Falsecolor,
        Shadow,
        Image,
        Resolution
    }
}
