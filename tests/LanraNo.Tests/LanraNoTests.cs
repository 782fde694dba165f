/*
 * Tests licence handling in LanraNo: RSA signing, licence-file validation, status messages, expiry
 * and feature checks, hardware IDs, and the client calls to a local licence server that refuses
 * every request. The static constructor points ProgramData and XDG_CONFIG_HOME at a fresh
 * temporary root before LicenseHelper.LanraNoFolder is first read, so every licence file the tests
 * write or look for sits under that root. xUnit builds a new instance for each test, so the
 * constructor sets the invariant culture before every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using LanraNo;
using LanraNo.Client;
using Xunit;

// Behind the licence check: keys here are made by the test and never placed where the check looks.
public class LanraNoTests
{
    /// <summary>
    /// A new GUID for each run, so no licence file left by an earlier run can be found.
    /// </summary>
    static readonly string Root = Path.Combine(Path.GetTempPath(), "LanraNoTests-" + Guid.NewGuid());

    /// <summary>
    /// Date text in status messages depends on the current culture; under the invariant culture the
    /// expiry date reads "02 Jan 2020".
    /// </summary>
    public LanraNoTests() { System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture; }

    static LanraNoTests()
    {
        // Both variables must be set before the folder is created below, so LanraNoFolder resolves
        // under Root on Windows-style and XDG-style lookups alike.
        Environment.SetEnvironmentVariable("ProgramData", Root);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
        Directory.CreateDirectory(LicenseHelper.LanraNoFolder);
    }

    [Fact]
    public void SignatureVerifiesOnlyUnchangedDataWithTheSigningKey()
    {
        // Two separate key pairs. ToXmlString(true) exports the private key used to sign, and
        // ToXmlString(false) exports only the public key used to verify.
        var key = new RSACryptoServiceProvider(1024);
        var other = new RSACryptoServiceProvider(1024);
        string signature = RSAHelper.SignData(key.ToXmlString(true), "licence info");

        Assert.True(RSAHelper.VerifyData(key.ToXmlString(false), "licence info", signature));
        // Appending one character to the data is enough to make the same signature fail.
        Assert.False(RSAHelper.VerifyData(key.ToXmlString(false), "licence info!", signature));
        Assert.False(RSAHelper.VerifyData(other.ToXmlString(false), "licence info", signature));
    }

    [Fact]
    public void LicenceFileIsRefusedWithoutTheProductsPublicKey()
    {
        // No "NO-FILE.license" exists, so validation stops at the missing file before any key is
        // looked at.
        Assert.Equal(LicenseCode.NoLicenseFile, LicenseValidationHelper.ValidateLicenseFile("NO-FILE", "KEY").StatusCode);

        var license = new License(new LicenseDetail("KEY", "HID-1", "Co", LicenseType.Full, DateTime.Now, 30, DateTime.Now.AddYears(1), "Acad").SerializeLicenseDetail(), "c2ln");
        // The file is named after the hardware ID passed to ValidateLicenseFile, which is how the
        // check below finds it.
        File.WriteAllText(Path.Combine(LicenseHelper.LanraNoFolder, "HID-1.license"), license.SerializeLicense());
        LicenseDetail detail = LicenseValidationHelper.ValidateLicenseFile("HID-1", "KEY");

        // The file is found, but validation cannot go on to check the signature, so the status is
        // NoPublicKey and not a signature result.
        Assert.Equal(LicenseCode.NoPublicKey, detail.StatusCode);
        Assert.False(detail.IsValid(true));
    }

    [Fact]
    public void AMissingLicenceFileNamesTheButtonOfTheKey()
    {
        // The window's button reads Check for the trial key and Activate for any other key.
        Assert.Equal("License file doesn't exist. Press Check to revalidate", LicenseValidationHelper.ValidateLicenseFile("NO-FILE", LicenseHelper.TrialLicenseKey).GetStatusMessage());
        Assert.Equal("License file doesn't exist. Press Activate to revalidate", LicenseValidationHelper.ValidateLicenseFile("NO-FILE", "KEY").GetStatusMessage());
    }

    [Fact]
    public void ExpiredOrOverdueLicencesLoseValidityAndFeatures()
    {
        // The feature is stored in upper case; the mixed-case lookups below show that HasFeature
        // ignores case.
        var features = new HashSet<string> { "ALRONEXEXPORT" };
        var expired = new LicenseDetail { StatusCode = LicenseCode.ExpiredTrial, ExpiryDate = new DateTime(2020, 1, 2), Features = features };
        var overdue = new LicenseDetail { StatusCode = LicenseCode.ValidOverDue, Features = features };

        Assert.False(expired.IsValid(true));
        Assert.False(expired.HasFeature("AlroNexExport"));
        Assert.Contains("02 Jan 2020", expired.GetStatusMessage());
        // An overdue licence is not valid even with the false argument, yet it keeps its features,
        // unlike the expired trial.
        Assert.False(overdue.IsValid(false));
        Assert.True(overdue.HasFeature("AlroNexExport"));
    }

    [Fact]
    public void HardwareIdDependsOnTheProduct()
    {
        string acad = LicenseHelper.GetHardwareID("Acad");
        // Eight groups of four upper-case hex digits, joined by hyphens.
        Assert.Matches("^([0-9A-F]{4}-){7}[0-9A-F]{4}$", acad);
        // The same machine gives a different ID for each product name.
        Assert.NotEqual(acad, LicenseHelper.GetHardwareID("Revit"));
    }

    [Fact]
    public void StandInServerRefusesActivationTrialAndDeactivation()
    {
        // Port 0 lets the system choose a free port; the bound port is read back below from
        // server.Ports.
        var server = LicenseServer.Program.Start("localhost", 0);
        try
        {
            var settings = new LicenseSettings { LicenseKey = "TEST-KEY", HardwareId = "HID-2", MachineName = "m", ProductType = "Acad", ServerAddress = "localhost", ServerPort = server.Ports.First().BoundPort, TimeoutInSeconds = 20 };
            // Requests is a static count shared by all tests, so the test compares the increase
            // and not an absolute value.
            int before = LicenseServer.RefusingLicenseService.Requests;

            LicenseDetail activated = LicenseValidationHelper.ActivateLicenseOnServer(settings);
            Assert.Equal(LicenseType.Invalid, activated.LicenseExpiryType);
            Assert.False(activated.IsValid(true));
            Assert.False(activated.HasFeature("ALRONEXEXPORT"));
            Assert.False(File.Exists(Path.Combine(LicenseHelper.LanraNoFolder, "HID-2.license")));
            // The refused trial check returns 1.
            Assert.Equal(1, LicenseValidationHelper.CheckTrialLicense(settings));
            Assert.Equal(LicenseType.Invalid, LicenseValidationHelper.DeactivateLicenseOnServer(settings).LicenseExpiryType);
            // Activation, the trial check and deactivation each reach the server exactly once.
            Assert.Equal(before + 3, LicenseServer.RefusingLicenseService.Requests);
        }
        finally
        {
            // Shutting down in finally frees the port even when an assertion fails.
            server.ShutdownAsync().Wait();
        }
    }
}
