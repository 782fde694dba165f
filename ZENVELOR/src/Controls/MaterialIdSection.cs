namespace ZENVELOR.Controls
{
    /// <summary>
    /// Section numbers of MaterialLibrary.GetMaterialSection: 0 is the user (named) materials.
    /// </summary>
    public static class MaterialIdSection
    {
        public const int Section0 = 0;
    }
}
