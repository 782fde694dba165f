/*
 * Tests the TelbeVia updater at three levels. UpdateHelper methods are called directly on a
 * manifest and on file details. The updater executable runs under mono, or inside a separate
 * AppDomain of this process, against UpdateServer.exe serving a site folder on a free loopback
 * port. The check-update window is built in its own AppDomain with no server listening. The
 * process and AppDomain tests each write a config whose DownloadWebsiteUrl points at that port,
 * and the mono runs set HOME to a fresh temporary root so installed files land under it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using TelbeVia;
using Xunit;

public class UpdateHelperTests
{
    /// <summary>
    /// Base directory of the test AppDomain; the tests read TelbeVia.exe, ZENVELOR.dll and
    /// UpdateServer.exe from it and pass it as ApplicationBase or MONO_PATH so the updater resolves
    /// its dependencies there.
    /// </summary>
    static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

    static string NewDir()
    {
        // A GUID name makes each call a fresh, empty folder under the temp path; nothing deletes
        // it afterwards.
        return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
    }

    [Fact]
    public void ManifestDecidesWhatIsListedAndWhatIsNewer()
    {
        // Each manifest line is name:folder:, an empty field, two true/false fields and an
        // optional version; the asserts below show how each combination is read.
        string dir = NewDir(), manifest = Path.Combine(dir, "dllnames.txt");
        // All five files are copies of the TelbeVia assembly, so each installed version equals
        // that assembly's.
        foreach (var name in new[] { "SELLARIONew.dll", "SELLARIOSame.dll", "Forced.exe", "Plain.dll", "Kept.txt" })
            File.Copy(typeof(UpdateHelper).Assembly.Location, Path.Combine(dir, name)); // version 0.0.0.0
        File.WriteAllLines(manifest, new[] {
            "SELLARIONew.dll:" + dir + "::false:false:1.0", "SELLARIOSame.dll:" + dir + "::false:false:0.0.0.0",
            "Forced.exe:" + dir + "::false:true:0.1", "Plain.dll:" + dir + "::false:false:1.0",
            "Kept.txt:" + dir + "::true:false", "Missing.dll:" + dir + "::true:false" });
        var helper = new UpdateHelper("acad");
        var dlls = helper.ParseDllNames(manifest, "2024");
        // Kept.txt is left out, while Missing.dll, with the same fields but no file on disk, is
        // listed and marked deleted.
        Assert.Equal(new[] { "SELLARIONew.dll", "SELLARIOSame.dll", "Forced.exe", "Plain.dll", "Missing.dll" }, dlls.Select(d => d.Name));
        Assert.Equal(new[] { true, false, true, false, false }, dlls.Select(d => d.NewVersionAvailable));
        Assert.Equal(new[] { false, false, false, false, true }, dlls.Select(d => d.IsDeleted));
        // Both SELLARIONew.dll at 1.0 and Forced.exe at 0.1 are newer, and the message names 1.0;
        // with the newer entries filtered out, the deleted entry is reported instead.
        Assert.Equal("A New Update 1.0 is available to download.", helper.GetMessageForVersionAvailability(dlls));
        Assert.StartsWith("Missing.dll is missing", helper.GetMessageForVersionAvailability(dlls.Where(d => !d.NewVersionAvailable).ToList()));
    }

    [Fact]
    public void UpdaterIsReplacedOnlyByAHigherVersion()
    {
        var helper = new UpdateHelper("acad");
        string self = Path.GetDirectoryName(typeof(UpdateHelper).Assembly.Location); // TelbeVia.exe is 0.0.0.0
        // Wraps the call so each case varies only the folder, the manifest version and the
        // NewVersionAvailable flag.
        Func<string, string, bool, bool> isNew = (folder, version, newer) => helper.IsNewUpdaterAvailable(
            new DLLDetails("TelbeVia.exe", folder, "", false, true) { Version = version, NewVersionAvailable = newer });
        // In the updater's own folder both the flag and a higher version are needed: 0.1 with the
        // flag passes, while 0.1 without it or 0.0 with it do not.
        Assert.True(isNew(self, "0.1", true));
        Assert.False(isNew(self, "0.1", false));
        Assert.False(isNew(self, "0.0", true));
        // For another folder the flag stops deciding: 0.1 is rejected even with it, and 1.0 is
        // accepted without it.
        Assert.False(isNew("/elsewhere", "0.1", true));
        Assert.True(isNew("/elsewhere", "1.0", false));
    }

    static Process Mono(string home, params string[] args)
    {
        // Each argument is wrapped in double quotes so paths with spaces stay one argument;
        // redirecting output and setting environment variables both need UseShellExecute false.
        var psi = new ProcessStartInfo("mono", string.Join(" ", args.Select(a => "\"" + a + "\""))) { UseShellExecute = false, RedirectStandardOutput = true };
        // HOME moves the updater's per-user paths, such as Library/Application Support, under the
        // given temporary root.
        psi.EnvironmentVariables["HOME"] = home;
        // MONO_PATH lets a TelbeVia.exe copied elsewhere load its assemblies from the test bin
        // folder.
        psi.EnvironmentVariables["MONO_PATH"] = Bin;
        return Process.Start(psi);
    }

    [Fact]
    public void UpdateDownloadsAndUnzipsTheListedFiles()
    {
        // site mirrors the server layout DaylightForAutocadDlls/<product version>; app holds the
        // updater copy that runs under mono.
        string root = NewDir(), site = Path.Combine(root, "site"), version = Path.Combine(site, "DaylightForAutocadDlls", "2024"), app = Path.Combine(root, "app");
        Directory.CreateDirectory(version);
        Directory.CreateDirectory(app);
        // Each manifest line is a file name plus this target, whose %AppData%\Roaming prefix and
        // {autocad version} placeholder the asserts expect to resolve to HOME/Library/Application
        // Support/... and 2024.
        string target = @":%AppData%\Roaming\SELLARIO Software\DaylightForAutocad\{autocad version}";
        File.WriteAllLines(Path.Combine(version, "dllnames.txt"), new[] { "SELLARIOA.txt" + target, "Pack.zip" + target, "ZENVELOR.dll" + target });
        File.WriteAllText(Path.Combine(version, "SELLARIOA.txt"), "A");
        File.Copy(Path.Combine(Bin, "ZENVELOR.dll"), Path.Combine(version, "ZENVELOR.dll")); // 6.0.0.8
        File.WriteAllLines(Path.Combine(version, "Releasenotes.txt"), new[] { "*Release 6.0.0.81", "*Release 6.0.0.8" });
        // Pack.zip holds one entry in a subfolder, expected to be extracted with its path into the
        // installed folder.
        using (var zip = ZipFile.Open(Path.Combine(version, "Pack.zip"), ZipArchiveMode.Create))
        using (var writer = new StreamWriter(zip.CreateEntry("Sub/B.txt").Open()))
            writer.Write("B");

        string installed = Path.Combine(root, "Library", "Application Support", "SELLARIO Software", "DaylightForAutocad");
        Directory.CreateDirectory(Path.Combine(installed, "2024"));
        File.WriteAllText(Path.Combine(installed, "2024", "SELLARIOA.txt"), "old"); // replaced, its backup removed
        // The updater reads the last update's company code from the all-users folder (/Library/Application Support, outside HOME): none, as on a new install.
        new UpdateHelper("acad").SaveCompanyCode(string.Empty);
        // Binding port 0 lets the OS pick a free port; the listener is stopped at once so
        // UpdateServer.exe can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // The updater reads DownloadWebsiteUrl from the config beside its executable, so it is
        // copied next to one that points at the chosen port.
        File.Copy(Path.Combine(Bin, "TelbeVia.exe"), Path.Combine(app, "TelbeVia.exe"));
        File.WriteAllText(Path.Combine(app, "TelbeVia.exe.config"),
            "<configuration><appSettings><add key=\"DownloadWebsiteUrl\" value=\"http://127.0.0.1:" + port + "/\" /></appSettings></configuration>");

        using (var server = Mono(root, Path.Combine(Bin, "UpdateServer.exe"), site, "http://127.0.0.1:" + port + "/"))
        {
            // Blocks until the server writes its first output line, so the updater is launched
            // only after the server has started.
            server.StandardOutput.ReadLine();
            var update = Mono(root, Path.Combine(app, "TelbeVia.exe"), "update", "acad", "2024");
            update.WaitForExit();
            // The server is stopped once the updater has exited, whatever its result.
            server.Kill();
            Assert.Equal(0, update.ExitCode);
        }
        // The old SELLARIOA.txt is overwritten with the downloaded content.
        Assert.Equal("A", File.ReadAllText(Path.Combine(installed, "2024", "SELLARIOA.txt")));
        Assert.False(File.Exists(Path.Combine(installed, "2024", "SELLARIOA.txt.bak")));
        Assert.Equal("B", File.ReadAllText(Path.Combine(installed, "2024", "Sub", "B.txt")));
        // The updater's status and release notes files are written under the installed folder's
        // Temp Files/TempDlls.
        Assert.StartsWith("Software is now updated", File.ReadAllText(Path.Combine(installed, "Temp Files", "TempDlls", "telbeviar.txt")));
        // The release notes mark the installed plug-in's release, not a later one its number prefixes.
        Assert.Equal(new[] { "*Release 6.0.0.81", "*Release 6.0.0.8\t\t\t(Current Version)" }, File.ReadAllLines(Path.Combine(installed, "Temp Files", "TempDlls", "releasenotes.txt")));
    }

    [Fact]
    public void AFileInUseWhoseDownloadFailsIsPutBack()
    {
        // Only the manifest and release notes are served; the listed dll is absent from the site,
        // so its download fails.
        string root = NewDir(), version = Path.Combine(root, "site", "DaylightForAutocadDlls", "2024"), plugin = Path.Combine(root, "plugin");
        Directory.CreateDirectory(version);
        Directory.CreateDirectory(plugin);
        File.WriteAllText(Path.Combine(version, "dllnames.txt"), "SELLARIOLoaded.dll:" + plugin + "::false:false"); // not on the server
        File.WriteAllText(Path.Combine(version, "Releasenotes.txt"), "*Release 1.0");
        string loaded = Path.Combine(plugin, "SELLARIOLoaded.dll");
        File.WriteAllText(loaded, "OLD");

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        string config = Path.Combine(root, "TelbeVia.exe.config");
        File.WriteAllText(config, "<configuration><appSettings><add key=\"DownloadWebsiteUrl\" value=\"http://127.0.0.1:" + port + "/\" /></appSettings></configuration>");
        // The updater runs in this process, as the host's loaded plug-in file is held open (renaming it is allowed, writing it not).
        var domain = AppDomain.CreateDomain("updater", null, new AppDomainSetup { ApplicationBase = Bin, ConfigurationFile = config });
        int exitCode;
        using (var server = Mono(root, Path.Combine(Bin, "UpdateServer.exe"), Path.Combine(root, "site"), "http://127.0.0.1:" + port + "/"))
        {
            server.StandardOutput.ReadLine();
            // The handle is closed only after ExecuteAssembly returns, so the updater finds the
            // file in use for the whole run.
            using (new FileStream(loaded, FileMode.Open, FileAccess.Read, FileShare.Read))
                exitCode = domain.ExecuteAssembly(Path.Combine(Bin, "TelbeVia.exe"), new[] { "update", "acad", "2024" });
            server.Kill();
        }
        AppDomain.Unload(domain);
        // Exit code 1 marks the failed update, and the dll must still hold its old content.
        Assert.Equal(1, exitCode);
        Assert.Equal("OLD", File.ReadAllText(loaded));
    }

    [Theory]
    [InlineData("2024")]
    [InlineData("")] // the plug-ins' product version below 2025: the updater first asks for the product names
    public void CheckUpdateWithTheUpdateServerUnreachableDoesNotSayUpToDate(string productVersion)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop(); // nothing listens there
        string config = Path.Combine(NewDir(), "TelbeVia.exe.config");
        File.WriteAllText(config, "<configuration><appSettings><add key=\"DownloadWebsiteUrl\" value=\"http://127.0.0.1:" + port + "/\" /></appSettings></configuration>");
        // The window is built in its own AppDomain so it reads this config; productVersion and the
        // resulting message cross the domain boundary through SetData and GetData.
        var domain = AppDomain.CreateDomain("checkupdate", null, new AppDomainSetup { ApplicationBase = Bin, ConfigurationFile = config });
        domain.SetData("productVersion", productVersion);
        domain.DoCallBack(ShowCheckUpdate);
        string message = (string)domain.GetData("message");
        AppDomain.Unload(domain);
        // Both product versions must show the download error, not an up-to-date message.
        Assert.Equal("Could not download the dll names. Please check the internet connection.", message);
    }

    // What "TelbeVia checkupdate acad <version>" (the plug-ins' Update Software) shows once its window loads.
    static void ShowCheckUpdate()
    {
        // Runs inside the test domain through DoCallBack, so it exchanges data only through that
        // domain's data slots.
        using (var form = new UpdateDetailsFrm("acad", (string)AppDomain.CurrentDomain.GetData("productVersion")))
        {
            form.Show();
            // Single throws unless the form has exactly one Label, so the test also fails if the
            // window shows more or fewer labels.
            AppDomain.CurrentDomain.SetData("message", form.Controls.OfType<Label>().Single().Text);
        }
    }
}
