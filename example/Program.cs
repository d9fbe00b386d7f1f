/*
 * Calls DeviceXMLSerializer.ReadRegXml, creates a Trdm bound to a hidden form's window handle,
 * runs one Trdm operation chosen by the first command-line argument and writes its result to the
 * console. Main fixes the order: ReadRegXml before the Trdm exists, Initialize before Run, and
 * Quit after Run while the form is still alive. Run reads arguments by position, and the Arg
 * helper turns a missing trailing argument into null.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Brimeto.BelreVo.Example
{
    // A short example of a program that drives BelreVo: it installs the device registry entries,
    // starts a Trdm with a window's handle, runs the one job that its arguments name, prints what
    // came back and quits the Trdm.
    internal static class Program
    {
        /// <summary>
        /// Printed for an unknown verb, for no arguments, or when get, put or delete has too few
        /// arguments; square brackets mark optional arguments.
        /// </summary>
        private const string Usage = "usage: devices | list [drive] | get <drive> <directory> <file> <pc folder> [type]"
            + " | put <pc file> <drive> <directory> [type] | delete <drive> <directory> <file> | select";

        /// <summary>
        /// WinForms needs a single-threaded apartment, and the form's window is created on this
        /// thread.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            DeviceXMLSerializer.ReadRegXml();

            Trdm trdm = new Trdm();
            using (Form form = new Form())
            {
                // Reading form.Handle creates the native window, and the using block keeps the
                // form undisposed until after Quit, so the handle stays valid for the Trdm's whole
                // use.
                trdm.Initialize(form.Handle);
                try
                {
                    Run(trdm, args);
                }
                finally
                {
                    // In finally so that Quit runs even when Run throws.
                    trdm.Quit();
                }
            }
        }

        private static void Run(Trdm trdm, string[] args)
        {
            // With no arguments the verb is empty, matches no branch and prints the usage text.
            string verb = (args.Length > 0) ? args[0] : "";
            // Filled in only by the get and put branches.
            TrdmFileTransferInfo info = new TrdmFileTransferInfo();
            string[] fileNames = null;

            if (verb == "devices")
            {
                foreach (TrdmDeviceInfo device in trdm.QueryDevices())
                    Console.WriteLine("{0}\ttype {1}\tport {2}\tclass {3}", device.DeviceName, device.Type, device.PortName, device.DeviceClass);

                Console.WriteLine("connected: type {0}, id {1}", trdm.Type, trdm.DeviceId);

                System.Drawing.Icon icon = trdm.GetIcon();
                Console.WriteLine((icon != null) ? string.Format("icon: {0}x{1}", icon.Width, icon.Height) : "icon: none");
            }
            else if (verb == "list")
            {
                TrdmFileInfo[] files = null;
                // A missing drive argument is passed as the empty string, not null.
                bool listed = trdm.ListDirectory(Arg(args, 1) ?? "", false, ref files);

                Console.WriteLine("ListDirectory: {0}", listed);
                foreach (TrdmFileInfo file in files)
                    Console.WriteLine("{0}\t{1}\t{2} bytes\t{3:yyyy-MM-dd HH:mm}\ttype {4}", file.Directory ? "dir" : "file", file.DisplayName, file.FileSize, file.Date, file.FileType);
                foreach (TrdmFileTypeInfo type in trdm.GetDownloadInfo())
                    Console.WriteLine("download type {0}\t.{1} -> .{2}\t{3}", type.Name, type.SourceExtension, type.TargerExtension, type.Description);
            }
            else if (verb == "get" && args.Length >= 5)
            {
                info.RemoteDrive = args[1];
                info.RemoteDirectory = args[2];
                info.SourceFileName = args[3];
                // The optional sixth argument is the file type, and it picks the call below: "get
                // C: docs a.txt C:\out" leaves it null and uses DownloadFiles, while adding "txt"
                // uses DownloadFilesSC.
                info.FileTypeRequired = Arg(args, 5);

                bool done = (info.FileTypeRequired == null)
                    ? trdm.DownloadFiles(info, args[4], "", ref fileNames)
                    : trdm.DownloadFilesSC(info, args[4], "", ref fileNames);
                Console.WriteLine("{0}: {1}", (info.FileTypeRequired == null) ? "DownloadFiles" : "DownloadFilesSC", done);
                // The file names are printed only when the download reports success.
                if (done)
                    Console.WriteLine(string.Join(Environment.NewLine, fileNames));
            }
            else if (verb == "put" && args.Length >= 4)
            {
                // Splits the PC path into an absolute folder and a file name: a relative notes.txt
                // run from C:\work gives C:\work and notes.txt.
                info.SourceFilePath = Path.GetDirectoryName(Path.GetFullPath(args[1]));
                info.SourceFileName = Path.GetFileName(args[1]);
                info.RemoteDrive = args[2];
                info.RemoteDirectory = args[3];
                info.FileTypeRequired = Arg(args, 4);

                // The second argument is true only when no file type was given.
                Console.WriteLine("UploadFiles: {0}", trdm.UploadFiles(info, info.FileTypeRequired == null));
            }
            else if (verb == "delete" && args.Length >= 4)
            {
                string message = null;
                bool deleted = trdm.DeleteFile(args[1], args[2], args[3], ref message);

                Console.WriteLine("DeleteFile: {0}", deleted);
                // The message is printed only on failure.
                if (!deleted)
                    Console.WriteLine(message);
            }
            else if (verb == "select")
            {
                // Only constructs and initializes a SelectFiles; nothing is read back from it.
                new SelectFiles().Initialize();
                Console.WriteLine("SelectFiles: initialized");
            }
            else
            {
                Console.WriteLine(Usage);
            }
        }

        private static string Arg(string[] args, int index)
        {
            // Returns null past the end: for "get C: docs a.txt C:\out", Arg(args, 5) is null
            // because args.Length is 5.
            return (index < args.Length) ? args[index] : null;
        }
    }
}
