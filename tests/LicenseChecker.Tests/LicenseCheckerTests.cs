/*
 * Runs LicenseChecker.exe as a child Mono process against a local licence server that refuses
 * every request. Each test instance gets its own temporary root, which becomes the child's
 * ProgramData and XDG_CONFIG_HOME, and its own server. The tests check the child's exit code and
 * the files it leaves: Temp Files/licenseStatus.txt and LicenseSettings.xml under SELLARIO
 * Software/<product>. A test may change product or exeFolder before calling Run, and Dispose stops
 * the server and deletes the root.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using LanraNo;
using Xunit;

// Runs LicenseChecker.exe under Mono with its folders in a fresh place, against the stand-in licence
// server, which refuses. No licence key of the project's is used.
public class LicenseCheckerTests : IDisposable
{
    /// <summary>
    /// A new GUID for each instance, so tests never share a settings folder.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), "LicenseCheckerTests-" + Guid.NewGuid());
    /// <summary>
    /// Started on port 0 when the instance is created; WriteSettings reads back the port that was
    /// actually bound.
    /// </summary>
    readonly Grpc.Core.Server server = LicenseServer.Program.Start("localhost", 0);

    /// <summary>
    /// These fields can be changed, so a test can switch the product folder and the folder the exe
    /// starts from before calling Run.
    /// </summary>
    string product = "DaylightForAutocad", exeFolder = AppDomain.CurrentDomain.BaseDirectory;
    /// <summary>
    /// The layout the child is expected to use when ProgramData is root; Status and Settings read
    /// files from here.
    /// </summary>
    string Folder => Path.Combine(root, "SELLARIO Software", product);
    string Status => File.ReadAllText(Path.Combine(Folder, "Temp Files", "licenseStatus.txt"));
    string Settings => File.ReadAllText(Path.Combine(Folder, "LicenseSettings.xml"));

    // Writes the settings file pointing the client at the stand-in server, with the zero time-out an older
    // client's file holds (LicenseValidationHelper: "most often the time out setting is zero").
    void WriteSettings(int port = 0)
    {
        Directory.CreateDirectory(Folder);
        // The port is the live server's, unless a test passes a port where nothing listens.
        File.WriteAllText(Path.Combine(Folder, "LicenseSettings.xml"), "<LicenseSettings><TimeoutInSeconds>0</TimeoutInSeconds><LicenseKey>OLD-KEY</LicenseKey><MachineName>m</MachineName>" +
            "<ServerAddress>localhost</ServerAddress><ServerPort>" + (port == 0 ? server.Ports.First().BoundPort : port) + "</ServerPort></LicenseSettings>");
    }

    int Run(params string[] args)
    {
        // Each argument is wrapped in quotes, so a path containing spaces reaches the child as one
        // argument.
        var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(exeFolder, "LicenseChecker.exe") + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
        { UseShellExecute = false };
        psi.EnvironmentVariables["ProgramData"] = root;
        psi.EnvironmentVariables["XDG_CONFIG_HOME"] = root;
        // MONO_PATH points at the test output folder, so an exe copied somewhere else still loads
        // its libraries from the build.
        psi.EnvironmentVariables["MONO_PATH"] = AppDomain.CurrentDomain.BaseDirectory;
        using (var p = Process.Start(psi))
        {
            p.WaitForExit();
            // On Unix the parent sees only the low 8 bits of the exit status, so an exit code of
            // -1 arrives here as 255.
            return p.ExitCode;
        }
    }

    /// <summary>
    /// Runs after every test: the server stops first, then the whole temporary root is removed.
    /// </summary>
    public void Dispose() { server.ShutdownAsync().Wait(); Directory.Delete(root, true); }

    [Fact]
    public void GetLicenseDetailWithoutSettingsFileWritesHardwareIdTrialKeyAndStatus()
    {
        string hid = Path.Combine(root, "hid.txt"), key = Path.Combine(root, "key.txt");
        Directory.CreateDirectory(root);

        // The arguments are the command, the file that receives the hardware ID, and the file that
        // receives the key.
        Assert.Equal(0, Run("getLicenseDetail", hid, key));
        Assert.Matches("^([0-9A-F]{4}-){7}[0-9A-F]{4}$", File.ReadAllText(hid));
        // With no settings file, the key written out is the trial key.
        Assert.Equal(LicenseHelper.TrialLicenseKey, File.ReadAllText(key));
        Assert.StartsWith("License file doesn't exist.", Status);
    }

    [Fact]
    public void StartedFromTheRevitPlugInsFolderItManagesTheRevitLicence()
    {
        // The Revit plug-in's Manage License starts the checker from its install folder (its libraries from the build here).
        exeFolder = Path.Combine(root, "Autodesk", "ApplicationPlugins", "ZallaRiaBrirolia.bundle", "Contents", "Brirolia");
        Directory.CreateDirectory(exeFolder);
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicenseChecker.exe"), Path.Combine(exeFolder, "LicenseChecker.exe"));
        product = "DaylightForRevit";

        Assert.Equal(0, Run("getLicenseDetail", Path.Combine(root, "hid.txt"), Path.Combine(root, "key.txt")));
        Assert.StartsWith("License file doesn't exist.", Status);
    }

    [Fact]
    public void GetLicenseDetailWithBadOutputPathExitsOne()
    {
        WriteSettings();
        // The output file's folder does not exist, so writing fails and the child exits with 1
        // instead of 0.
        Assert.Equal(1, Run("getLicenseDetail", Path.Combine(root, "no", "such", "out.txt"), Path.Combine(root, "key.txt")));
    }

    [Fact]
    public void RefusedActivationSavesTheKeyAndExitsMinusOne()
    {
        WriteSettings();
        int requests = LicenseServer.RefusingLicenseService.Requests;
        // 255 is exit code -1; see Run.
        Assert.Equal(255, Run("activateLicense", Path.Combine(root, "out.txt"), "TEST-KEY"));
        // Activation made exactly one request to the server.
        Assert.Equal(requests + 1, LicenseServer.RefusingLicenseService.Requests);
        Assert.StartsWith("The license activation failed.", Status);
        // The new key is saved to the settings even though activation was refused, and no .license
        // file is written.
        Assert.Contains("<LicenseKey>TEST-KEY</LicenseKey>", Settings);
        Assert.Empty(Directory.GetFiles(Folder, "*.license"));
    }

    [Fact]
    public void RefusedDeactivationExitsMinusOne()
    {
        WriteSettings();
        // Deactivation does not use the third argument, but one is still passed.
        Assert.Equal(255, Run("deActivateLicense", Path.Combine(root, "out.txt"), "unused"));
        Assert.StartsWith("The license de-activation failed.", Status);
    }

    [Fact]
    public void DeactivationWithNoServerListeningSaysItFailedToConnect()
    {
        // Starting and then stopping a server gives a port that nothing is listening on.
        var gone = LicenseServer.Program.Start("localhost", 0);
        int port = gone.Ports.First().BoundPort;
        gone.ShutdownAsync().Wait();
        WriteSettings(port);

        Assert.Equal(255, Run("deActivateLicense", Path.Combine(root, "out.txt"), "unused"));
        // The three parts of the message are joined by bare "\n" characters.
        Assert.Equal("The license de-activation failed.\nFailed to connect to SELLARIO license server.\nPlease contact technical support.", Status);
    }

    [Fact]
    public void UpdateLicenseKeyThatCannotBeSavedExitsMinusOne()
    {
        // A folder where the settings file goes: the settings cannot be written (even as root).
        Directory.CreateDirectory(Path.Combine(Folder, "LicenseSettings.xml"));
        // The settings path is a directory, so the save fails and the child exits with -1.
        Assert.Equal(255, Run("updateLicenseKey", Path.Combine(root, "out.txt"), "NEW-KEY"));
    }

    [Fact]
    public void UpdateLicenseKeySavesTheKeyAndUnknownCommandExitsOne()
    {
        WriteSettings();
        Assert.Equal(0, Run("updateLicenseKey", Path.Combine(root, "out.txt"), "NEW-KEY"));
        Assert.Contains("<LicenseKey>NEW-KEY</LicenseKey>", Settings);
        // Command names are matched by case: "UpdateLicenseKey" is not recognised and exits with
        // 1.
        Assert.Equal(1, Run("UpdateLicenseKey", Path.Combine(root, "out.txt"), "OTHER"));
    }
}
