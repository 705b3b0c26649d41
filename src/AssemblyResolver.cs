/*
 * Resolves a companion assembly with the simple name "gartatointerfaces" by loading it from the
 * folder of the assembly that requested it. The constructor adds the static handler to the current
 * AppDomain's AssemblyResolve event, and Disconnect removes it. Because the handler is static, a
 * new delegate for the same method matches the one added and detaches it. Any other name, or a
 * missing file, returns null, which leaves resolution to the runtime's other handlers.
 */
using System;
using System.IO;
using System.Reflection;

namespace torneTec.Common.Configuration
{
    internal class AssemblyResolver
    {
        public AssemblyResolver()
        {
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(InterfacesResolveEventHandler);
        }

        public static void Disconnect()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(InterfacesResolveEventHandler);
        }

        public static Assembly InterfacesResolveEventHandler(object sender, ResolveEventArgs args)
        {
            Assembly assembly = null;
            // Any exception during the lookup or the load is swallowed and yields null.
            try
            {
                Assembly requestingAssembly = args.RequestingAssembly;
                if ((null != requestingAssembly)
                    && !string.IsNullOrEmpty(args.Name))
                {
                    // A display name looks like "Name, Version=..., Culture=...,
                    // PublicKeyToken=...", and only the simple name before the first comma is
                    // compared.
                    string[] toks = args.Name.Split(',');
                    if (toks.Length > 0)
                    {
                        string assemblyName = toks[0];
                        if (string.Compare(assemblyName, "gartatointerfaces", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            string pathToInterfaceAssembly = Path.Combine(Path.GetDirectoryName(requestingAssembly.Location), assemblyName + ".dll");

                            if (File.Exists(pathToInterfaceAssembly))
                            {
                                assembly = Assembly.LoadFile(pathToInterfaceAssembly);

                                // A file with the right simple name but a different full identity
                                // (version, culture or token) is not returned.
                                if (string.Compare(assembly.FullName, args.Name, StringComparison.OrdinalIgnoreCase) != 0)
                                {
                                    assembly = null;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return assembly;
        }
    }
}
