/*
 * Tests Trdm against device folders in a fresh temporary root that the manager's environment
 * variable points at. Each test installs the registry entries before starting Trdm and cleans up
 * everything in Dispose. Device order and ids follow the ordinal sort of class, then name.
 */
using System;
using System.IO;
using Xunit;

namespace Brimeto.BelreVo.Tests
{
    // Each test lays out its devices in a temporary root: Survey Controller/TSCeController (the
    // connected device, with drive Data) and Unknown/Box, and installs the device registry entries
    // first, as a calling program does.
    public class TrdmTests : IDisposable
    {
        public TrdmTests()
        {
            // A random folder name keeps runs from sharing files.
            m_Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            m_Data = Path.Combine(m_Root, "Devices", "Survey Controller", "TSCeController", "Data");
            m_PcDir = Path.Combine(m_Root, "PC");
            Directory.CreateDirectory(Path.Combine(m_Data, "Jobs"));
            Directory.CreateDirectory(Path.Combine(m_Root, "Devices", "Unknown", "Box"));
            Directory.CreateDirectory(m_PcDir);
            File.WriteAllText(Path.Combine(m_Data, "Site.job"), "site job");
            File.WriteAllText(Path.Combine(m_Data, "Road.dc"), "road dc");

            // Trdm reads device types from these entries, so they must exist before Start.
            DeviceXMLSerializerTests.ReadRegXml();
            m_Trdm = Start(Path.Combine(m_Root, "Devices"));
        }

        public void Dispose()
        {
            // Quit disposes the device icon before the folders are deleted.
            m_Trdm.Quit();
            // Clearing the variable keeps later managers from using a root that no longer exists.
            Environment.SetEnvironmentVariable("BRIMETO_RDM_DEVICES", null);
            Directory.Delete(m_Root, true);
            DeviceXMLSerializerTests.DeleteKeys();
        }

        private static Trdm Start(string devices)
        {
            // The manager reads this variable in its constructor, so it is set before the Trdm is
            // created.
            Environment.SetEnvironmentVariable("BRIMETO_RDM_DEVICES", devices);
            Trdm trdm = new Trdm();
            trdm.Initialize(new IntPtr(1));
            return trdm;
        }

        private static TrdmFileTransferInfo Transfer(string file, string type)
        {
            TrdmFileTransferInfo info = new TrdmFileTransferInfo();
            info.RemoteDrive = "Data";
            info.RemoteDirectory = "";
            info.SourceFileName = file;
            info.FileTypeRequired = type;
            return info;
        }

        private TrdmFileInfo[] List(bool forceRefresh)
        {
            TrdmFileInfo[] files = null;
            Assert.True(m_Trdm.ListDirectory("Data", forceRefresh, ref files));
            // The listing comes in file-system order, so it is sorted to give stable indexes.
            Array.Sort(files, (a, b) => string.CompareOrdinal(a.DisplayName, b.DisplayName));
            return files;
        }

        [Fact]
        public void QueryDevicesTellsEachDeviceAndItsTypeFromTheRegistry()
        {
            TrdmDeviceInfo[] devices = m_Trdm.QueryDevices();

            // "Survey Controller" sorts before "Unknown", so TSCeController comes first and gets
            // id 1.
            Assert.Equal(2, devices.Length);
            Assert.Equal("TSCeController", devices[0].DeviceName);
            Assert.Equal("Survey Controller", devices[0].DeviceClass);
            Assert.Equal(Path.Combine(m_Root, "Devices", "Survey Controller", "TSCeController"), devices[0].PortName);
            Assert.Equal(TrdmDeviceType.TSCe, devices[0].Type);
            Assert.Equal("Box", devices[1].DeviceName);
            Assert.Equal(TrdmDeviceType.Unknown, devices[1].Type);
        }

        [Fact]
        public void InitializeTellsTheConnectedDevicesTypeAndId()
        {
            Assert.Equal(TrdmDeviceType.TSCe, m_Trdm.Type);
            Assert.Equal(1, m_Trdm.DeviceId);

            // Without the manager's registry key, the devices are of no known type.
            DeviceXMLSerializerTests.DeleteKeys();
            Trdm trdm = Start(Path.Combine(m_Root, "Devices"));
            Assert.Equal(TrdmDeviceType.Unknown, trdm.Type);
            Assert.Equal(TrdmDeviceType.Unknown, trdm.QueryDevices()[0].Type);
            trdm.Quit();
        }

        [Fact]
        public void GetIconGivesTheDevicesIcon()
        {
            Assert.Equal(32, m_Trdm.GetIcon().Width);
        }

        [Fact]
        public void ListDirectoryListsTheDriveAndItsFileTypes()
        {
            TrdmFileInfo[] files = List(false);

            // Ordinal order puts Jobs before Road.dc before Site.job.
            Assert.Equal(new[] { "Jobs", "Road.dc", "Site.job" }, Array.ConvertAll(files, f => f.DisplayName));
            Assert.True(files[0].Directory && !files[0].CanDownload);
            // The file holds "road dc", which is 7 bytes.
            Assert.Equal(7, files[1].FileSize);
            Assert.Equal("DC", files[1].FileType);
            Assert.Equal("Data", files[2].RemoteDrive);
            Assert.True(files[2].CanDownload && files[2].CanDelete && !files[2].Directory);
            // The types come from the drive's file extensions, upper-cased and sorted ordinally,
            // while the target extension keeps the file's own case.
            Assert.Equal(new[] { "DC", "JOB" }, Array.ConvertAll(m_Trdm.GetDownloadInfo(), t => t.Name));
            Assert.Equal("job", m_Trdm.GetDownloadInfo()[1].TargerExtension);
        }

        [Fact]
        public void DeleteFileDeletesTheRemoteFile()
        {
            string message = null;

            Assert.True(m_Trdm.DeleteFile("Data", "", "Site.job", ref message));
            Assert.False(File.Exists(Path.Combine(m_Data, "Site.job")));
        }

        [Fact]
        public void DownloadFilesCopiesTheFileAsItIsOrAsTheTypeAsked()
        {
            string[] names = null;

            // targetDir is empty, so the download falls back to initialDir.
            Assert.True(m_Trdm.DownloadFiles(Transfer("Site.job", null), m_PcDir, "", ref names));
            Assert.Equal(new[] { Path.Combine(m_PcDir, "Site.job") }, names);
            Assert.Equal("site job", File.ReadAllText(names[0]));

            // Asking for type DC only changes the extension, so the content is copied unchanged.
            Assert.True(m_Trdm.DownloadFilesSC(Transfer("Site.job", "DC"), "", m_PcDir, ref names));
            Assert.Equal(new[] { Path.Combine(m_PcDir, "Site.dc") }, names);
            Assert.Equal("site job", File.ReadAllText(names[0]));
        }

        [Fact]
        public void UploadFilesCopiesThePcFileOntoTheDevice()
        {
            File.WriteAllText(Path.Combine(m_PcDir, "Plan.job"), "plan");
            TrdmFileTransferInfo info = Transfer(null, "DC");
            info.SourceFilePath = m_PcDir;
            info.SourceFileName = "Plan.job";

            // uploadOnly true ignores the required type and keeps the name Plan.job. The second
            // upload, with false, writes Plan.dc.
            Assert.True(m_Trdm.UploadFiles(info, true));
            Assert.Equal("plan", File.ReadAllText(Path.Combine(m_Data, "Plan.job")));
            Assert.True(m_Trdm.UploadFiles(info, false));
            Assert.Equal("plan", File.ReadAllText(Path.Combine(m_Data, "Plan.dc")));
        }

        [Fact]
        public void MissingDrivesFilesAndTypesFail()
        {
            TrdmFileInfo[] files = null;
            string message = null;
            string[] names = null;
            TrdmFileTransferInfo upload = Transfer(null, null);
            upload.SourceFilePath = m_PcDir;
            upload.SourceFileName = "None.job";

            Assert.False(m_Trdm.ListDirectory("NoDrive", true, ref files));
            // A failed listing gives an empty array, not null.
            Assert.Empty(files);
            Assert.False(m_Trdm.DeleteFile("Data", "", "None.job", ref message));
            Assert.Contains("None.job", message);
            Assert.False(m_Trdm.DownloadFiles(Transfer("None.job", null), m_PcDir, "", ref names));
            // The drive offers no type XYZ, so the conversion throws and the download returns
            // false.
            Assert.False(m_Trdm.DownloadFilesSC(Transfer("Site.job", "XYZ"), m_PcDir, "", ref names));
            Assert.False(m_Trdm.UploadFiles(upload, true));
            // None of the failed downloads assigned the array.
            Assert.Null(names);
        }

        [Fact]
        public void ListDirectoryReadsTheDeviceAgainOnlyWhenForced()
        {
            List(false);
            File.WriteAllText(Path.Combine(m_Data, "New.job"), "new");

            // The cached listing still shows 3 entries after New.job is written, and only a forced
            // read shows all 4.
            Assert.Equal(3, List(false).Length);
            Assert.Equal(4, List(true).Length);
        }

        [Fact]
        public void WithoutADeviceThereIsNoIconListingOrDelete()
        {
            // The PC folder has no class folders, so the manager finds no device and Connect gives
            // null.
            Trdm trdm = Start(m_PcDir);
            TrdmFileInfo[] files = null;
            string message = null;

            Assert.Empty(trdm.QueryDevices());
            Assert.Equal(TrdmDeviceType.Unknown, trdm.Type);
            Assert.Equal(0, trdm.DeviceId);
            Assert.Null(trdm.GetIcon());
            Assert.False(trdm.ListDirectory(false, ref files));
            Assert.False(trdm.DeleteFile("", "", "Site.job", ref message));
            Assert.Equal("No device is connected.", message);
            trdm.Quit();
        }

        private string m_Root;
        private string m_Data;
        private string m_PcDir;
        private Trdm m_Trdm;
    }
}
