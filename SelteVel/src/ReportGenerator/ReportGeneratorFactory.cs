/*
 * Creates a report generator from a provider name. "InteropGenerator" is built by reflection in
 * the current domain. "OpenXmlGenerator" is built directly on non-Windows platforms; on Windows it
 * is built inside a separate AppDomain with its own evidence and unwrapped as a proxy. The static
 * ad field holds that domain across calls: each new Windows request unloads the previous domain,
 * and UnloadAppDomain releases it. Unknown names and creation failures return null.
 */
using BridaNex;
using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Security;
using System.Security.Policy;

namespace SelteVel.ReportGenerator
{
    public class ReportGeneratorFactory
    {
        /// <summary>
        /// At most one isolated domain is kept at a time, because each new OpenXmlGenerator request
        /// on Windows unloads the previous one first.
        /// </summary>
        private static AppDomain ad;

        /// <summary>
        /// Names are matched with ordinal, case-sensitive equality; a null provider throws at
        /// Equals, and any other name returns null.
        /// </summary>
        public static ExcelGenerator CreateReportGeneratorInstance(string provider)
        {
            object reportGenerator = null;
            if (provider.Equals("InteropGenerator"))
            {
                // Type.GetType with only a namespace-qualified name searches the calling assembly
                // and mscorlib, and CreateInstance throws if it returns null.
                reportGenerator = Activator.CreateInstance(Type.GetType("SelteVel.ReportGenerator.InteropGenerator"));
            }
            else if (provider.Equals("OpenXmlGenerator"))
            {
                // The isolated domain uses Windows .NET evidence; other platforms (macOS, Mono)
                // create the generator in this domain.
                if (Helper.PlatFormID != PlatformID.Win32NT)
                {
                    reportGenerator = Activator.CreateInstance(Type.GetType("SelteVel.ReportGenerator.OpenXmlGenerator"));
                }
                else
                {
                    CreateInIsolatedDomain();
                    // A separate method, so a runtime without the evidence API never compiles it.
                    void CreateInIsolatedDomain()
                    {
                    if (ad != null)
                    {
                        // After this unload, a generator proxy from an earlier call stops working.
                        AppDomain.Unload(ad);
                    }

                    var setup = new AppDomainSetup();

                    var directory = Assembly.GetExecutingAssembly().Location;
                    // Keeps the folder and drops the file name, so C:\App\SelteVel.dll gives
                    // C:\App and the new domain probes the same folder.
                    setup.ApplicationBase = directory.Substring(0, directory.LastIndexOf('\\'));

                    // Starts from the current domain's evidence, then adds the application
                    // directory and the MyComputer zone.
                    var evidence = new Evidence(AppDomain.CurrentDomain.Evidence);

                    evidence.AddAssemblyEvidence(new ApplicationDirectory(Assembly.GetExecutingAssembly().Location));
                    evidence.AddHostEvidence(new Zone(SecurityZone.MyComputer));
                    try
                    {
                        ad = AppDomain.CreateDomain("Excel", evidence, setup);
                        ad.InitializeLifetimeService();

                        // The handler is attached only around the creation call and removed in
                        // finally, so it covers loads triggered while unwrapping the proxy.
                        AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                        reportGenerator = (OpenXmlGenerator)ad.CreateInstanceAndUnwrap(typeof(OpenXmlGenerator).Assembly.FullName,
                                                     typeof(OpenXmlGenerator).FullName);
                    }
                    catch (Exception e)
                    {
                        // The exception is logged and not rethrown, so the caller receives null.
                        Helper.Logger.Log(e, "");
                    }
                    finally
                    {
                        AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
                    }
                    }
                }
            }
            return reportGenerator as ExcelGenerator;
        }



        /// <summary>
        /// should avoid getting system.security.permission.permission.unable assembly resolve error
        /// </summary>
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // An assembly already loaded here with a matching full name, compared without regard
            // to case, is returned first so it is not loaded again.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.FullName.Equals(args.Name, StringComparison.OrdinalIgnoreCase))
                {
                    return assembly;
                }
            }
            var assemblyName = new AssemblyName(args.Name);
            // Otherwise the executing assembly's folder is joined with the requested simple name,
            // and the result is passed to Load on the domain that raised the event.
            var path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), assemblyName.Name);

            return ((AppDomain)sender).Load(path);
        }

        public static void UnloadAppDomain()
        {
            if (ad != null)
            {
                AppDomain.Unload(ad);
                // Clearing the field makes a repeated call a no-op and stops the next creation
                // from unloading this domain again.
                ad = null;
            }
        }
    }
}
