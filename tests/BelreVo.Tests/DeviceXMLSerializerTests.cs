/*
 * Checks that ReadRegXml writes the shipped device entries under HKEY_CURRENT_USER and leaves an
 * existing key's subkeys alone. The constructor and Dispose delete the whole key tree, so each
 * test starts and ends without it. Tests run one at a time because they share the registry and
 * environment variables.
 */
using System;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brimeto.BelreVo.Tests
{
    public class DeviceXMLSerializerTests : IDisposable
    {
        internal const string RdmKey = @"Software\Brimeto\Remote Device Manager";

        // ReadRegXml finds its file beside the entry assembly, which the test host has not:
        // this assembly, run in a domain of its own, is that program.
        internal static void Main()
        {
            DeviceXMLSerializer.ReadRegXml();
        }

        internal static void ReadRegXml()
        {
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            // The new domain shares this base directory, so it finds the same assemblies and the
            // file that ReadRegXml reads.
            AppDomain domain = AppDomain.CreateDomain("ReadRegXml", null, setup);
            // ExecuteAssembly runs Main above in the new domain, making this assembly the entry
            // assembly there. CodeBase is a URI, so it is converted to a local path.
            domain.ExecuteAssembly(new Uri(typeof(DeviceXMLSerializerTests).Assembly.CodeBase).LocalPath);
            // Unloading the domain lets each call start from a fresh domain.
            AppDomain.Unload(domain);
        }

        internal static void DeleteKeys()
        {
            // Passing false means a missing key is not an error.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Brimeto", false);
        }

        public DeviceXMLSerializerTests()
        {
            DeleteKeys();
        }

        public void Dispose()
        {
            DeleteKeys();
        }

        [Fact]
        public void ReadRegXmlWritesTheShippedEntriesAndLeavesAnExistingKey()
        {
            Registry.CurrentUser.CreateSubKey(RdmKey + @"\Survey Controller\Devices\TSCeController").Close();

            ReadRegXml();

            Assert.NotNull(Registry.CurrentUser.OpenSubKey(RdmKey + @"\3300\Devices\3300"));
            Assert.NotNull(Registry.CurrentUser.OpenSubKey(RdmKey + @"\Survey Controller\Devices\PCCard\PCCard"));
            Assert.Empty(Registry.CurrentUser.OpenSubKey(RdmKey + @"\Survey Controller\Devices\TSCeController").GetSubKeyNames());
        }
    }
}
