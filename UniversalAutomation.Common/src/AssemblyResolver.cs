/*
 * Loads dependencies the runtime cannot find by looking for a matching .dll next to this assembly,
 * once Bind has hooked the handler to the current AppDomain.
 */
using System;
using System.IO;
using System.Reflection;

namespace UniversalAutomation
{
    public class AssemblyResolver
    {
        public static void Bind()
        {
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        }

        public static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            var name = args.Name.Split(',')[0];
            try
            {
                if (name.Contains("UniversalAutomation")){
                    return null;
                }
                var thisLocation = Path.GetDirectoryName(typeof(AssemblyResolver).Assembly.Location);
                var assemblyFile = Path.Combine(thisLocation, $"{name}.dll");
                if (File.Exists(assemblyFile))
                {
                    return Assembly.LoadFrom(assemblyFile);
                }
                return null;
            }
            catch (Exception)
            {
                // Any failure returns null, so the load stays unresolved.
                return null;
            }

        }
    }
}
