/*
 * Each test runs ElteDor.exe under Mono with its own registry folder, then reads the values.xml
 * Mono writes for the graphics drivers key. The data expects numbers below 2 to be stored as 2,
 * and unreadable or empty input as 20.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class TdrDelayTests
{
    // Runs ElteDor.exe under Mono with its registry in a fresh folder (MONO_REGISTRY_PATH).
    static string Run(string registry, params string[] args)
    {
        var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ElteDor.exe") + "\" " + string.Join(" ", args))
        { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true };
        psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
        using (var p = Process.Start(psi))
        {
            // Closing the redirected input gives any read by the program end of stream instead of
            // a wait.
            p.StandardInput.Close();
            // Reading all output before WaitForExit keeps a full output pipe from blocking both
            // processes.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }
    }

    /// <summary>
    /// A new GUID path per call keeps each test's registry apart; the folder is not created here.
    /// </summary>
    static string NewRegistry() => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

    [Theory]
    [InlineData("8", 8)]
    [InlineData("0", 2)]
    [InlineData("1", 2)]
    [InlineData("abc", 20)]
    [InlineData("", 20)]
    public void TdrSetsTheDelayUnderTheGraphicsDriversKey(string number, int expected)
    {
        string registry = NewRegistry();
        Assert.Contains("succeed", Run(registry, "-tdr", number));
        string values = File.ReadAllText(Path.Combine(registry, "LocalMachine", "system", "currentcontrolset", "control", "graphicsdrivers", "values.xml"));
        Assert.Contains(">" + expected + "<", values);
        // The upper-case -TDR must be accepted too, and rerunning with the stored value reports it
        // unchanged.
        Assert.Contains("TdrDelay value is already set to " + expected, Run(registry, "-TDR", expected.ToString()));
        // A delay already set is changed to another one.
        Run(registry, "-tdr", "10");
        Assert.Contains(">10<", File.ReadAllText(Path.Combine(registry, "LocalMachine", "system", "currentcontrolset", "control", "graphicsdrivers", "values.xml")));
    }

    [Fact]
    public void UnknownOrMissingScriptNameWritesNothing()
    {
        string registry = NewRegistry();
        string output = Run(registry, "-tdrx", "8");
        Assert.Contains("-tdrx is not a valid script name.", output);
        Assert.Contains("failed", output);
        Assert.Contains("No script name is provided.", Run(registry));
        // No script ran, so Mono never created the system key's folder.
        Assert.False(Directory.Exists(Path.Combine(registry, "LocalMachine", "system")));
    }
}
