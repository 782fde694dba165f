namespace ZENVELOR.CommonForms
{
    /// <summary>
    /// Tool pages of the GPU dialog; the ZENVELOR namespace holds an enum with the same members.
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
