/*
 * Keeps a device manager, its connected device, that device's icon and a per-drive listing cache
 * in unmanaged memory through GC handles, so an unmanaged owner can hold them. New connects to the
 * manager's first device and Delete frees the handles and the memory; Quit only drops their
 * targets, so Delete must still follow it. The query methods copy manager data into Trdm info
 * objects appended to the caller's ArrayLists. Device calls go through the Device property, and
 * every exception becomes a false return.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace Brimeto.BelreVo
{
    using RemoteDeviceManagerLib;

    // The native half of Trdm: an unmanaged struct that holds the Remote Device Manager, its connected
    // device, the device's icon and each drive's listing through GC handles (gcroot in the original).
    internal unsafe struct nativeTrdm
    {
        // Trdm.GetIcon reads the icon's handle here, in the first field.
        private IntPtr m_hIcon;
        /// <summary>
        /// Each GCHandle keeps its managed object alive while it is reachable only from unmanaged
        /// memory.
        /// </summary>
        private GCHandle m_Manager;
        private GCHandle m_Device;
        private GCHandle m_Icon;
        private GCHandle m_Listings;

        /// <summary>
        /// AllocHGlobal memory is not zeroed, so every field is assigned here. When no device
        /// exists, Connect gives null, and the device and icon handles are allocated with null
        /// targets.
        /// </summary>
        public static nativeTrdm* New()
        {
            RemoteDeviceManager manager = new RemoteDeviceManager();
            RemoteDevice device = manager.Connect();
            Icon icon = (device != null) ? new Icon(device.IconFileName) : null;
            nativeTrdm* pTrdm = (nativeTrdm*)Marshal.AllocHGlobal(sizeof(nativeTrdm));

            // The raw icon handle stays valid while m_Icon keeps the Icon alive, until Quit
            // disposes it.
            pTrdm->m_hIcon = (icon != null) ? icon.Handle : IntPtr.Zero;
            pTrdm->m_Manager = GCHandle.Alloc(manager);
            pTrdm->m_Device = GCHandle.Alloc(device);
            pTrdm->m_Icon = GCHandle.Alloc(icon);
            pTrdm->m_Listings = GCHandle.Alloc(new Hashtable());

            return pTrdm;
        }

        /// <summary>
        /// After this call the pointer refers to freed memory, so no other method may be used on
        /// it.
        /// </summary>
        public static void Delete(nativeTrdm* pTrdm)
        {
            pTrdm->m_Manager.Free();
            pTrdm->m_Device.Free();
            pTrdm->m_Icon.Free();
            pTrdm->m_Listings.Free();

            Marshal.FreeHGlobal((IntPtr)pTrdm);
        }

        /// <summary>
        /// Appends to deviceList without clearing it and returns the manager's device count, which
        /// equals the number of entries appended.
        /// </summary>
        public int QueryDeviceList(ArrayList deviceList)
        {
            RemoteDevice[] devices = ((RemoteDeviceManager)m_Manager.Target).GetDevices();

            for (int i = 0; i < devices.Length; i++)
            {
                TrdmDeviceInfo device = new TrdmDeviceInfo();
                device.IconIndex = devices[i].IconIndex;
                device.DeviceName = devices[i].Name;
                device.PortName = devices[i].Port;
                device.DeviceClass = devices[i].DeviceClass;
                device.IconFileName = devices[i].IconFileName;
                deviceList.Add(device);
            }

            return devices.Length;
        }

        // Gives the connected device's name and the manager's id for it; false when no device is connected.
        public bool GetConnectedDevice(ref string deviceName, ref int deviceId)
        {
            RemoteDevice device = (RemoteDevice)m_Device.Target;

            if (device == null)
                return false;

            deviceName = device.Name;
            deviceId = device.DeviceId;
            return true;
        }

        /// <summary>
        /// The message is set only on failure. With no device it is "No device is connected.", from
        /// the Device property.
        /// </summary>
        public bool DeleteFile(string remoteDrive, string directory, string fileName, ref string message)
        {
            try
            {
                Device.DeleteFile(remoteDrive, directory, fileName);
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }
        }

        // Reads the drive from the device only when forceRefresh is 1 or the drive has not been listed.
        public bool ListDirectory(string drive, ArrayList fileList, ArrayList uploadInfo, ArrayList downloadInfo, int forceRefresh)
        {
            // The cache maps each drive string to its DirectoryContents, and Hashtable keys
            // compare strings case-sensitively.
            Hashtable listings = (Hashtable)m_Listings.Target;

            try
            {
                // A failed read returns false before fileList is touched and leaves any cached
                // listing for that drive as it was. For example, with forceRefresh 0 a second call
                // for "Data" reuses the first listing even after the device's files change.
                if (forceRefresh == 1 || !listings.ContainsKey(drive))
                    listings[drive] = Device.ListDirectory(drive);
            }
            catch (Exception)
            {
                return false;
            }

            DirectoryContents contents = (DirectoryContents)listings[drive];

            // fileList is appended to and never cleared. Directories cannot be downloaded, and
            // read-only files cannot be deleted or renamed.
            for (int i = 0; i < contents.Files.Length; i++)
            {
                RemoteFile file = contents.Files[i];
                TrdmFileInfo info = new TrdmFileInfo();
                info.FileSize = (int)file.Size;
                info.Date = file.Date;
                info.IconIndex = 0;
                info.CanDownload = !file.IsDirectory;
                info.CanDelete = !file.ReadOnly;
                info.CanRename = !file.ReadOnly;
                info.CanUndelete = false;
                info.DisplayName = file.Name;
                info.PhysicalName = file.Name;
                info.FileType = file.FileType;
                info.RemoteDrive = drive;
                info.Directory = file.IsDirectory;
                fileList.Add(info);
            }

            // The upload and download lists are replaced rather than appended to, and each type
            // goes into both of them.
            uploadInfo.Clear();
            downloadInfo.Clear();
            for (int i = 0; i < contents.FileTypes.Length; i++)
            {
                TrdmFileTypeInfo type = new TrdmFileTypeInfo();
                type.Name = contents.FileTypes[i].Name;
                type.SourceExtension = contents.FileTypes[i].SourceExtension;
                type.TargerExtension = contents.FileTypes[i].TargetExtension;
                type.Description = contents.FileTypes[i].Description;
                type.VersionNumber = contents.FileTypes[i].VersionNumber;
                uploadInfo.Add(type);
                downloadInfo.Add(type);
            }

            return true;
        }

        /// <summary>
        /// Unlike DownloadFiles, this passes the required file type, so the copy takes that type's
        /// target extension.
        /// </summary>
        public bool DownloadFilesSC(ValueType fileTransferInfo, string initialDir, string targetDir, ref string[] fileNames)
        {
            return Download((TrdmFileTransferInfo)fileTransferInfo, initialDir, targetDir, ref fileNames, true);
        }

        public bool DownloadFiles(ValueType fileTransferInfo, string initialDir, string targetDir, ref string[] fileNames)
        {
            return Download((TrdmFileTransferInfo)fileTransferInfo, initialDir, targetDir, ref fileNames, false);
        }

        public bool UploadFiles(ValueType fileTransferInfo, bool uploadOnly)
        {
            TrdmFileTransferInfo info = (TrdmFileTransferInfo)fileTransferInfo;

            try
            {
                // When uploadOnly is true, no type is passed and the file keeps its name. When it
                // is false, Plan.job with type "DC" arrives as Plan.dc.
                Device.UploadFile(Path.Combine(info.SourceFilePath, info.SourceFileName), info.RemoteDrive, info.RemoteDirectory, uploadOnly ? null : info.FileTypeRequired);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // Disconnects from the device and releases the manager and the icon.
        public void Quit()
        {
            if (m_Icon.Target != null)
                ((Icon)m_Icon.Target).Dispose();

            m_hIcon = IntPtr.Zero;
            m_Icon.Target = null;
            m_Device.Target = null;
            m_Manager.Target = null;
        }

        private bool Download(TrdmFileTransferInfo info, string initialDir, string targetDir, ref string[] fileNames, bool convert)
        {
            try
            {
                // A non-empty targetDir wins. For example, targetDir "" with initialDir PC writes
                // PC\Site.job.
                string fileName = Device.DownloadFile(info.RemoteDrive, info.RemoteDirectory, info.SourceFileName, string.IsNullOrEmpty(targetDir) ? initialDir : targetDir, convert ? info.FileTypeRequired : null);
                // fileNames is assigned only on success, so a failed download leaves the caller's
                // array as it was.
                fileNames = new string[] { fileName };
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Throwing here turns every device call made without a device into an exception that its
        /// caller catches.
        /// </summary>
        private RemoteDevice Device
        {
            get
            {
                if (m_Device.Target == null)
                    throw new InvalidOperationException("No device is connected.");

                return (RemoteDevice)m_Device.Target;
            }
        }
    }
}
