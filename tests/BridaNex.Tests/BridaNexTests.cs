using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BridaNex;
using Xunit;

public class BridaNexTests
{
    static readonly string Root = Path.Combine(Path.GetTempPath(), "BridaNexTests-" + Guid.NewGuid());

    static BridaNexTests()
    {
        Environment.SetEnvironmentVariable("ProgramData", Path.Combine(Root, "ProgramData"));
        Environment.SetEnvironmentVariable("ProgramFiles", Path.Combine(Root, "ProgramFiles"));
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "AppData"));
    }

    [Fact]
    public void VersionsCompareByNumberPartByPart()
    {
        Assert.True(Helper.CompareVer("1.10.0.0", "1.9.0.0") > 0);
        Assert.True(Helper.CompareVer("1.4.0.2", "1.5.0.0") < 0);
        Assert.Equal(0, Helper.CompareVer("1.5", "1.5.0.0"));
        Assert.True(Helper.CompareVer(null, "1.2.3.0") < 0);
        Assert.True(Helper.CompareVer(Helper.GetFileVersion(), "6.0.0.8") >= 0);
    }

    [Fact]
    public void TruncateCutsAndRoundRoundsHalvesAway()
    {
        Assert.Equal(0.1234, Helper.Truncate(0.12349, 4));
        Assert.Equal(-1.9, Helper.Truncate(-1.99, 1));
        Assert.Equal(3, Helper.Round(2.5, 0));
        Assert.Equal(-0.13, Helper.Round(-0.125, 2));
        Assert.Equal(0.33, Helper.Ratio(1, 3, 2));
        Assert.Equal(0, Helper.Ratio(1, 0));
    }

    [Fact]
    public void HostFoldersFollowTheEnvironmentAndAutocadWithoutHost()
    {
        Assert.Equal("Acad", Helper.GetDALProvider());
        Assert.Equal(Path.Combine(Root, "ProgramFiles", "Autodesk", "ApplicationPlugins", "Brirolia.bundle", "Contents"), Helper.GetInstallationFolder());
        Assert.Equal(Path.Combine(Root, "ProgramData", "SELLARIO Software", "DaylightForAutocad"), Helper.GetConfigGlobalSettingsFolder());
        Assert.Equal(Path.Combine(Helper.GetConfigFolder(), "Temp Files"), Helper.GetTempFolder());
    }

    [Fact]
    public void ConfigCopyToAppDataLeavesOutLicenceFilesAndSystemFolders()
    {
        string global = Helper.GetConfigGlobalSettingsFolder();
        foreach (var file in new[] { "Config.xml", "LICENSEKEY.txt", "site.license", "TempDlls/a.dll", "Resources/r.png", "resources/r.png", "DESkey Drivers/d.sys", "Model Lists/m.txt" })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(global, file)));
            File.WriteAllText(Path.Combine(global, file), file);
        }

        FileHelper.CopyConfigFilesToAppData();

        var copied = Directory.GetFiles(Helper.GetConfigFolder(), "*", SearchOption.AllDirectories)
            .Select(f => f.Substring(Helper.GetConfigFolder().Length + 1).Replace('\\', '/')).OrderBy(f => f);
        Assert.Equal(new[] { "Config.xml", "Model Lists/m.txt", "resources/r.png" }, copied);
    }

    [Fact]
    public void NamesSortByTheNumbersTheyHold()
    {
        Assert.Equal(new[] { "Room 2", "Room 10", "room 11" }, Helper.SortByAlphaNumericRule(new[] { "Room 10", "room 11", "Room 2" }));
        Assert.Equal(12, Helper.ExtractNumber("Level 12A"));

        // The register panes (RegisterWindowAcad/RegisterRoomAcad, WPF) sort the floor's names in place and take the
        // number after the last one as the next reference, as ModelRgstBll does with List.Sort(AlphaNumericComparer).
        var floorNames = new List<string> { "W9", "W10", "W2" };
        floorNames.SortByAlphaNumericRule();
        Assert.Equal(11, Helper.ExtractNumber(floorNames.Last()) + 1);
    }

    [Fact]
    public void WindowOrientationIsTheBearingFromNorthTheReportsPrint()
    {
        // The Part O CSV and the default report print a window's orientation as "90° E" (Window.British2DAngle, CardinalDirection).
        foreach (var (x, y, text, side) in new[] { (1.0, 0.0, "90°", "East"), (0.0, -1.0, "180°", "South"), (-1.0, 0.0, "270°", "West"), (0.0, 1.0, "0°", "North") })
        {
            var w = new DrasaVan.DataAccessLayer.Framework.Window { Face = new DrasaVan.DataAccessLayer.Framework.Face { Normal = new DrasaVan.DataAccessLayer.Framework.Vector(x, y, 0) } };
            Assert.Equal((text, side), (w.GetOrientationInfo(true, false, false), w.CardinalDirection));
        }
    }
}
