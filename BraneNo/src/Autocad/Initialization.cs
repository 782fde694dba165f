/*
 * Registers an AutoCAD extension whose Initialize hooks assembly resolution for a fixed set of
 * dependency names and whose Terminate unhooks it. Resolution first reuses an already loaded
 * assembly with the same short name, then falls back to loading by short name alone.
 */
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

[assembly: ExtensionApplication(typeof(BraneNo.Autocad.Initialization))]
namespace BraneNo.Autocad
{
    public class Initialization : IExtensionApplication
    {
        public void Initialize()
        {
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly result = null;
            Assembly[] arr = AppDomain.CurrentDomain.GetAssemblies();
            // The requested name such as "SelteVel, Version=..., Culture=..." is reduced to the
            // text before the first comma, so version, culture and key are ignored when matching.
            string shortName = args.Name.Split(',')[0];
            List<string> assNames = new string[] {
                "MahApps.Metro.IconPacks.Core"
                , "MahApps.Metro.IconPacks.Material"
                , "BridaNex"
                , "ZENVELORHelper"
                , "DrasaVan"
                , "BrameRoDataAccess"
                , "IxmeRa"
                , "ZENVELOR"
                , "SelteVel"
                , "MBSGPUNativeWrapper"}.ToList();
            // Names outside the list get null, which leaves resolution to the runtime's normal
            // handling.
            if (!assNames.Exists(s => shortName == s))
                return result;
            foreach (var item in arr)
            {
                if (item.GetName().Name == shortName)
                    return item;
            }
            // Loads by the bare short name only when the request carried more than that, so a
            // request that was already a bare name gets null rather than repeating the same
            // lookup.
            AssemblyName name = new AssemblyName(args.Name);
            if (name.Name != args.Name)
            {
                result = ((AppDomain)sender).Load(name.Name);
            }
            return result;
        }

        public void Terminate()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
        }
    }
}
