// Stand-in for MahApps.Metro.IconPacks.PackIconMaterial (package not served): the control and the
// kinds that ZENVELOR's views use; it draws no glyph (missing art is a blank placeholder).
[assembly: System.Windows.Markup.XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/iconpacks", "MahApps.Metro.IconPacks")]

namespace MahApps.Metro.IconPacks
{
    /// <summary>The Material icons named by the views.</summary>
    public enum PackIconMaterialKind
    {
        None,
        Cancel,
        ChevronLeft,
        ChevronRight,
        ContentSave,
        EyeOff,
        FileExcel,
    }

    /// <summary>A Material icon chosen by Kind.</summary>
    public class PackIconMaterial : PackIconBase<PackIconMaterialKind>
    {
    }
}
