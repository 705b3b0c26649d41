/*
 * Checks that the resolve handler loads the interfaces assembly from beside the library when the
 * exact full name is asked for, and returns null for any other name.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace torneTec.Common.Configuration.Tests
{
    public class AssemblyResolverTests
    {
        private static readonly Assembly Library = typeof(EnvironmentAccessor).Assembly;
        private static readonly string Interfaces = typeof(IEnvironmentAccessor).Assembly.FullName;

        [Fact]
        public void InterfaceAssemblyIsLoadedFromTheLibraryFolderOnlyForItsExactName()
        {
            Assembly resolved = AssemblyResolver.InterfacesResolveEventHandler(null, new ResolveEventArgs(Interfaces, Library));
            Assert.Equal(Interfaces, resolved.FullName);
            Assert.Equal(Path.GetDirectoryName(Library.Location), Path.GetDirectoryName(resolved.Location));

            string otherVersion = Interfaces.Replace("Version=1.0.0.0", "Version=2.0.0.0");
            Assert.NotEqual(Interfaces, otherVersion);
            Assert.Null(AssemblyResolver.InterfacesResolveEventHandler(null, new ResolveEventArgs(otherVersion, Library)));
            Assert.Null(AssemblyResolver.InterfacesResolveEventHandler(null, new ResolveEventArgs(Library.FullName, Library)));
        }
    }
}
