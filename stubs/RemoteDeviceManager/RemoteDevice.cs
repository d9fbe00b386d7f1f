// Stand-in for a device that the Brimeto Remote Device Manager reaches: a folder. Its drives are its
// sub-folders (drive "" is the folder itself), a remote file is <device>/<drive>/<directory>/<name>,
// and it offers one file type per file extension on a drive. It converts nothing: a transfer is a
// copy that takes the wanted type's target extension.
using System;
using System.Collections.Generic;
using System.IO;

namespace RemoteDeviceManagerLib
{
    public class RemoteDevice
    {
        public RemoteDevice(string port, int deviceId)
        {
            Port = port;
            DeviceId = deviceId;
            Name = Path.GetFileName(port);
            DeviceClass = Path.GetFileName(Path.GetDirectoryName(port));
            IconFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Device.ico");
            IconIndex = 0;
        }

        public string Name;
        public string DeviceClass;
        public string Port;
        public string IconFileName;
        public int IconIndex;
        public int DeviceId;

        public DirectoryContents ListDirectory(string drive)
        {
            DirectoryContents contents = new DirectoryContents();
            FileSystemInfo[] entries = new DirectoryInfo(Path.Combine(Port, drive)).GetFileSystemInfos();

            contents.Files = new RemoteFile[entries.Length];
            for (int i = 0; i < entries.Length; i++)
                contents.Files[i] = new RemoteFile(entries[i]);

            contents.FileTypes = GetFileTypes(drive);
            return contents;
        }

        public void DeleteFile(string drive, string directory, string name)
        {
            string path = Path.Combine(Port, drive, directory, name);

            if (!File.Exists(path))
                throw new FileNotFoundException("The device has no file " + name + ".");
            if ((File.GetAttributes(path) & FileAttributes.ReadOnly) != 0)
                throw new UnauthorizedAccessException("The file " + name + " is read-only.");

            File.Delete(path);
        }

        // Copies a file of the device into a PC folder, as the file type named (as it is for null),
        // and returns the PC path written.
        public string DownloadFile(string drive, string directory, string name, string targetDir, string fileType)
        {
            string target = Path.Combine(targetDir, ConvertName(name, drive, fileType));

            File.Copy(Path.Combine(Port, drive, directory, name), target, true);
            return target;
        }

        // Copies a PC file onto a directory of the device, as the file type named (as it is for null).
        public void UploadFile(string sourceFile, string drive, string directory, string fileType)
        {
            string target = Path.Combine(Port, drive, directory, ConvertName(Path.GetFileName(sourceFile), drive, fileType));

            File.Copy(sourceFile, target, true);
        }

        private FileType[] GetFileTypes(string drive)
        {
            SortedDictionary<string, FileType> types = new SortedDictionary<string, FileType>(StringComparer.Ordinal);
            string[] files = Directory.GetFiles(Path.Combine(Port, drive));

            for (int i = 0; i < files.Length; i++)
            {
                string extension = Path.GetExtension(files[i]).TrimStart('.');

                if (extension.Length > 0 && !types.ContainsKey(extension.ToUpperInvariant()))
                    types.Add(extension.ToUpperInvariant(), new FileType(extension));
            }

            return new List<FileType>(types.Values).ToArray();
        }

        private string ConvertName(string name, string drive, string fileType)
        {
            if (fileType == null)
                return name;

            FileType[] types = GetFileTypes(drive);
            for (int i = 0; i < types.Length; i++)
            {
                if (types[i].Name == fileType)
                    return Path.ChangeExtension(name, types[i].TargetExtension);
            }

            throw new ArgumentException("The device offers no file type " + fileType + ".");
        }
    }

    public class DirectoryContents
    {
        public RemoteFile[] Files;
        public FileType[] FileTypes;
    }

    public class RemoteFile
    {
        public RemoteFile(FileSystemInfo entry)
        {
            Name = entry.Name;
            Date = entry.LastWriteTime;
            IsDirectory = (entry.Attributes & FileAttributes.Directory) != 0;
            ReadOnly = (entry.Attributes & FileAttributes.ReadOnly) != 0;
            Size = IsDirectory ? 0 : ((FileInfo)entry).Length;
            FileType = entry.Extension.TrimStart('.').ToUpperInvariant();
        }

        public string Name;
        public long Size;
        public DateTime Date;
        public bool IsDirectory;
        public bool ReadOnly;
        public string FileType;
    }

    public class FileType
    {
        public FileType(string extension)
        {
            Name = extension.ToUpperInvariant();
            SourceExtension = extension;
            TargetExtension = extension;
            Description = Name + " file";
            VersionNumber = 0;
        }

        public string Name;
        public string SourceExtension;
        public string TargetExtension;
        public string Description;
        public int VersionNumber;
    }
}
