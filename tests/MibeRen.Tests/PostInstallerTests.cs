using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using MibeRen;
using Xunit;

public class PostInstallerTests
{
    [Fact]
    public void CommitWritesInstallLogForEachFolder()
    {
        // Commit works on the fixed shared data folder (/usr/share/... under Mono).
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SELLARIO Software", "DaylightForAutocad");
        Directory.CreateDirectory(folder);

        // As InstallUtil runs it: install, then commit the saved state.
        var installer = new BriroliaPostInstaller { Context = new InstallContext(null, new string[0]) };
        var state = new Hashtable();
        installer.Install(state);
        installer.Commit(state);

        string log = File.ReadAllText(Path.Combine(folder, "install.log"));
        Assert.Contains("about to commit..", log);
        Assert.Contains("commited..", log);
        Assert.Contains("changing permission for: " + folder, log);
        // The plugin folder under Program Files keeps its default permissions.
        Assert.DoesNotContain("changing permission for: " + Path.Combine("Autodesk", "ApplicationPlugins", "Brirolia.bundle"), log);
        Assert.Contains("commit has finished..", log);
    }
}
