/*
 * Loads registry defaults for devices from an XML file chosen by culture into the current user's
 * registry. It also wraps a native device manager object that lists devices and remote
 * directories, transfers files and reports the connected device. ReadRegXml deserializes the XML
 * into the field-only classes and hands each entry to UpdateRegistry, which writes it only when
 * its key is absent. Trdm needs Initialize before the methods that dereference its native pointer,
 * and Quit frees that pointer so Initialize can run again. Device types come from searching
 * subkeys under Software\Brimeto\Remote Device Manager.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;

using System.Reflection;
using System.Threading;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Security;
using System.Security.Permissions;

namespace Brimeto.BelreVo
{
    #region Serialized classes

    /// <summary>
    /// One value to write. Type holds a RegistryValueKind name that UpdateRegistry parses
    /// case-insensitively, so "string", "String" and "DWord" all parse.
    /// </summary>
    public class RegistryValue
    {
        public string Name;
        public string Value;
        public string Type;
    }

    /// <summary>
    /// Key is the path under HKEY_CURRENT_USER that is tested for existence, and Name is the subkey
    /// created beneath it. For example, Key "Software\A" with Name "B" creates Software\A\B. Values
    /// is read only when Key is absent.
    /// </summary>
    public class DeviceEntry
    {
        public string Key;
        public string Name;
        public List<RegistryValue> Values;
    }

    /// <summary>
    /// Root type given to XmlSerializer. Its Devices list supplies the entries that ReadRegXml
    /// applies in list order.
    /// </summary>
    public class RegistryDevices
    {
        public List<DeviceEntry> Devices;
    }

    public class DeviceXMLSerializer
    {
        private const string RegFileName = "DeviceRegEntries.xml";
        /// <summary>
        /// Culture folder name tried when no file exists in the folder for the current thread
        /// culture.
        /// </summary>
        private const string DefaultCulture = "iv";

        /// <summary>
        /// Returns without doing anything when neither the culture file nor the default file
        /// exists.
        /// </summary>
        public static void ReadRegXml()
        {
            StreamReader oStreamReader = null;

            string currentPath = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
            CultureInfo localCulture = Thread.CurrentThread.CurrentCulture;
            // With the entry assembly in C:\App and culture de-DE, this gives
            // C:\App\Support\de-DE\DeviceRegEntries.xml.
            string strFileName = string.Format("{0}\\Support\\{1}\\{2}", currentPath, localCulture.Name, DeviceXMLSerializer.RegFileName);
            // If no specific language support file has been defined, use the default
            if (!File.Exists(strFileName))
            {
                strFileName = string.Format("{0}\\Support\\{1}\\{2}", currentPath, DeviceXMLSerializer.DefaultCulture, DeviceXMLSerializer.RegFileName);
            }
            if (File.Exists(strFileName))
            {
                // IO, XML, argument, access and security failures are rethrown as
                // ApplicationException, keeping the message and putting the original in
                // InnerException. Other exception types pass through unchanged.
                try
                {
                    oStreamReader = new System.IO.StreamReader(strFileName);
                    XmlSerializer Serializer = new XmlSerializer(typeof(RegistryDevices));
                    RegistryDevices regInfo = (RegistryDevices)Serializer.Deserialize(oStreamReader);

                    for (int i = 0; i < regInfo.Devices.Count; i++)
                    {
                        UpdateRegistry(regInfo.Devices[i]);
                    }
                }
                catch (IOException e)
                {
                    throw new ApplicationException(e.Message, e);
                }
                catch (XmlException e)
                {
                    throw new ApplicationException(e.Message, e);
                }
                catch (ArgumentException e)
                {
                    // This includes an unrecognized Type name in a value, which Enum.Parse rejects
                    // while UpdateRegistry runs.
                    throw new ApplicationException(e.Message, e);
                }
                catch (UnauthorizedAccessException e)
                {
                    throw new ApplicationException(e.Message, e);
                }
                catch (SecurityException e)
                {
                    throw new ApplicationException(e.Message, e);
                }
                finally
                {
                    // The reader is closed on every path, including after a rethrow.
                    if (oStreamReader != null)
                        oStreamReader.Close();
                }
            }
        }

        /// <summary>
        /// Keys that already exist are left alone, so running ReadRegXml again does not overwrite
        /// values already present. The existence test checks Key, while creation targets Key\Name,
        /// and creating Key\Name also creates Key.
        /// </summary>
        private static void UpdateRegistry(DeviceEntry entry)
        {
            RegistryKey MyKey = null;

            // Does the key already exsist? It will only be present on orginal Handhelds
            MyKey = Registry.CurrentUser.OpenSubKey(string.Format("{0}", entry.Key));

            if (MyKey == null)
            {
                // Create the key if it does not exsist
                MyKey = Registry.CurrentUser.CreateSubKey(string.Format("{0}\\{1}", entry.Key, entry.Name));

                // Each value is written with the kind parsed from its Type string, in list order.
                for (int i = 0; i < entry.Values.Count; i++)
                {
                    RegistryValue oValue = entry.Values[i];
                    RegistryValueKind Type = (RegistryValueKind)Enum.Parse(typeof(RegistryValueKind), oValue.Type, true);
                    MyKey.SetValue(oValue.Name, oValue.Value, Type);
                }
           }

            // Reached on both paths. It closes either the existing key that was opened or the key
            // that was just created.
            MyKey.Close();
        }
    }

    /// <summary>
    /// Device record unboxed from the list that QueryDevices fills. QueryDevices sets Type from the
    /// registry afterwards. ToString returns DeviceName, so the struct converts to its name.
    /// </summary>
    public struct TrdmDeviceInfo
    {
        public int				IconIndex;
        public string			DeviceName;
        public string			PortName;
        public string			DeviceClass;
        public string			IconFileName;
        public TrdmDeviceType	Type;

        public override string ToString()
        {
            return DeviceName;
        }
    }

    /// <summary>
    /// File record unboxed from the directory listing in ListDirectory. ToString returns
    /// DisplayName.
    /// </summary>
    public struct TrdmFileInfo
    {
        public int		FileSize;
        public DateTime	Date;
        public int		IconIndex;
        public bool		CanDownload;
        public bool		CanDelete;
        public bool		CanRename;
        public bool		CanUndelete;
        public string	DisplayName;
        public string	PhysicalName;
        public string	FileType;
        public string	RemoteDrive;
        public bool		Directory;

        public override string ToString()
        {
            return DisplayName;
        }
    }

    /// <summary>
    /// Holds a native file-selection object created by Initialize. m_Initialized records whether
    /// Initialize has run.
    /// </summary>
    public class SelectFiles
    {
        public SelectFiles()
        {
            m_Initialized = false;
        }

        // Methods

        unsafe public void Initialize()
        {
            m_NativeSelectFiles = nativeSelectFiles.New();
            m_Initialized = true;
        }

        // Members

        private bool m_Initialized;

        unsafe private nativeSelectFiles* m_NativeSelectFiles;

        private bool m_Connected;
    }

    /// <summary>
    /// Managed wrapper around a native device manager pointer. The constructor creates the two
    /// transfer-info lists that every ListDirectory call passes along.
    /// </summary>
    public class Trdm
    {
        public Trdm()
        {
            m_Initialized = false;

            m_UploadInfo = new ArrayList();
            m_DownloadInfo = new ArrayList();
        }

        #region Methods

        /// <summary>
        /// Does its work only once until Quit clears m_Initialized, so repeated calls keep the
        /// existing native object. A zero window handle is replaced by the desktop window handle.
        /// </summary>
        unsafe public void Initialize(IntPtr hParentWindow)
        {
            if (!m_Initialized)
            {
                if (hParentWindow == IntPtr.Zero)
                {
                    hParentWindow = GetDesktopWindow();
                }

                m_hParentWindow = hParentWindow;

                m_NativeTrdm = nativeTrdm.New();

                string deviceName = null;
                // When no connected device is reported, m_Type keeps its default, Unknown (0).
                if (m_NativeTrdm->GetConnectedDevice(ref deviceName, ref m_Id))
                    m_Type = GetDeviceType(deviceName);

                m_Initialized = true;
            }
        }

        unsafe public TrdmDeviceInfo[] QueryDevices()
        {
            ArrayList arrayList = new ArrayList();

            int iNumberOfDevices = m_NativeTrdm->QueryDeviceList(arrayList);

            // The array length follows the number of items placed in the list.
            TrdmDeviceInfo[] aDevices = new TrdmDeviceInfo[arrayList.Count];

            for (int i = 0; i < arrayList.Count; i++)
            {
                // Unboxing gives a copy, so Type is set on that copy and the copy is stored. The
                // boxed items in the list keep their original Type.
                TrdmDeviceInfo device = (TrdmDeviceInfo)arrayList[i];
                device.Type = GetDeviceType(device.DeviceName);
                aDevices[i] = device;
            }

            return aDevices;
        }

        unsafe public System.Drawing.Icon GetIcon()
        {
            // Reads the first pointer-sized value at the native object's address as an icon
            // handle. Zero gives null; any other value is wrapped by Icon.FromHandle.
            IntPtr icoHandle = *(IntPtr*)m_NativeTrdm;

            if (IntPtr.Zero != icoHandle)
            {
                return System.Drawing.Icon.FromHandle(icoHandle);
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Device type found for the connected device during Initialize. It is Unknown when no
        /// device was reported or none matched.
        /// </summary>
        public TrdmDeviceType Type
        {
            get
            {
                return m_Type;
            }
        }

        /// <summary>
        /// Filled by the native connected-device query during Initialize, and 0 before that.
        /// </summary>
        public int DeviceId
        {
            get
            {
                return m_Id;
            }
        }

        #endregion

        unsafe public bool DeleteFile(string RemoteDrive, string Directory, string FileName, ref string Message)
        {
            // Passes straight through. Message is by ref, so the call can return text along with
            // the result.
            return m_NativeTrdm->DeleteFile(RemoteDrive, Directory, FileName, ref Message);
        }

        unsafe public bool ListDirectory(string drive, bool ForceRefresh, ref TrdmFileInfo[] FileInfo)
        {
            ArrayList arrayList = new ArrayList();

            // ForceRefresh is passed as 1 or 0. The same upload and download lists go along on
            // each call, and GetDownloadInfo and GetUploadInfo copy whatever they hold afterwards.
            if (m_NativeTrdm->ListDirectory(drive, arrayList, m_UploadInfo, m_DownloadInfo, ForceRefresh ? 1 : 0))
            {
                TrdmFileInfo[] aFiles = new TrdmFileInfo[arrayList.Count];

                for (int i = 0; i < arrayList.Count; i++)
                    aFiles[i] = (TrdmFileInfo)arrayList[i];

                FileInfo = aFiles;

                return true;
            }
            else
            {
                // On failure the caller still receives an empty array, not null.
                FileInfo = new TrdmFileInfo[0];
                return false;
            }
        }

        public bool ListDirectory(bool ForceRefresh, ref TrdmFileInfo[] FileInfo)
        {
            // Delegates to the drive overload, passing an empty drive name.
            return this.ListDirectory("", ForceRefresh, ref FileInfo);
        }

        unsafe public bool DownloadFilesSC(ValueType FileTransferInfo, String InitialDir, String TargetDir, ref String[] FileNames)
        {
            // Forwards all arguments unchanged. FileNames is by ref, so the array the caller holds
            // can be replaced.
            return m_NativeTrdm->DownloadFilesSC(FileTransferInfo, InitialDir, TargetDir, ref FileNames);
        }

        unsafe public bool DownloadFiles(ValueType FileTransferInfo, String InitialDir, String TargetDir, ref String[] FileNames)
        {
            return m_NativeTrdm->DownloadFiles(FileTransferInfo, InitialDir, TargetDir, ref FileNames);
        }

        unsafe public bool UploadFiles(ValueType FileTransferInfo, bool UploadOnly)
        {
            // Forwards both arguments unchanged and returns the native result.
            return m_NativeTrdm->UploadFiles(FileTransferInfo, UploadOnly);
        }

        unsafe public void Quit()
        {
            // Copies the pointer, shuts down and deletes the native object, then nulls the field.
            // A second Quit therefore skips the native calls, and Initialize can create a fresh
            // object.
            nativeTrdm* pTrdm = m_NativeTrdm;

            if (pTrdm != null)
            {
                pTrdm->Quit();
                nativeTrdm.Delete(pTrdm);
                m_NativeTrdm = null;
            }

            m_Initialized = false;
        }

        // Internal methods

        public TrdmFileTypeInfo[] GetDownloadInfo()
        {
            // Unboxes each list item as TrdmFileTypeInfo, so an item of any other type throws
            // InvalidCastException. An empty list gives an empty array.
            TrdmFileTypeInfo[] aDownloadInfo = new TrdmFileTypeInfo[m_DownloadInfo.Count];

            for (int i = 0; i < m_DownloadInfo.Count; i++)
                aDownloadInfo[i] = (TrdmFileTypeInfo)m_DownloadInfo[i];

            return aDownloadInfo;
        }

        // Private methods

        [DllImport("user32.dll")]
        private static extern IntPtr GetDesktopWindow();

        /// <summary>
        /// Walks the vendor subkeys in the order the registry returns them and returns the first
        /// type whose device list contains DeviceName. Returns Unknown when the root key is missing
        /// or nothing matches. Vendor names not listed below are skipped.
        /// </summary>
        private TrdmDeviceType GetDeviceType(string DeviceName)
        {
            // This function is a mess, as we have no consistency in the registry for the device names,
            // and it will have to remain that way unless we break backwards compatibility.
            string key;
            RegistryKey RDMKey = Registry.CurrentUser.OpenSubKey(@"Software\Brimeto\Remote Device Manager");

            if (RDMKey == null)
                return TrdmDeviceType.Unknown;

            IEnumerator enumerator = RDMKey.GetSubKeyNames().GetEnumerator();
            while (enumerator.MoveNext())
            {
                key = (string)enumerator.Current;
                // Lowercasing lets the comparisons below use fixed lower-case names. Registry key
                // names are case-insensitive, so opening by the lowered name still finds the key.
                key = key.ToLower();
                RegistryKey VendorKey = RDMKey.OpenSubKey(key);

                // Each matched vendor key is expected to have a Devices subkey. Some vendors list
                // device names directly under Devices, others under a named child. The
                // three-argument FindDevice opens that child first and returns false when it is
                // missing.
                if (key.CompareTo(@"3300") == 0)
                {
                    RegistryKey deviceKey = VendorKey.OpenSubKey(@"Devices");

                    if (FindDevice(deviceKey, DeviceName))
                        return TrdmDeviceType._3300;
                }
                if (key.CompareTo(@"sp field surveyor") == 0)
                {
                    RegistryKey deviceKey = VendorKey.OpenSubKey(@"Devices");

                    RegistryKey FieldSurveyorKey = deviceKey.OpenSubKey(@"FieldSurveyor");

                    if ((FieldSurveyorKey != null) && (FindDevice(FieldSurveyorKey, DeviceName)))
                        return TrdmDeviceType.FieldSurveyor;
                }
                // Both the "ascii device" and "nikon device" vendor keys map to Nikon through a
                // Nikon child.
                if (key.CompareTo(@"ascii device") == 0)
                {
                    RegistryKey deviceKey = VendorKey.OpenSubKey(@"Devices");

                    RegistryKey NikonKey = deviceKey.OpenSubKey(@"Nikon");

                    if ((NikonKey != null) && (FindDevice(NikonKey, DeviceName)))
                        return TrdmDeviceType.Nikon;
                }
                if (key.CompareTo(@"nikon device") == 0)
                {
                    RegistryKey deviceKey = VendorKey.OpenSubKey(@"Devices");

                    RegistryKey NikonKey = deviceKey.OpenSubKey(@"Nikon");

                    if ((NikonKey != null) && (FindDevice(NikonKey, DeviceName)))
                        return TrdmDeviceType.Nikon;
                }
                // Both "dini" and "diniusb" map to DiNi, searching Devices directly.
                if (key.CompareTo(@"dini") == 0)
                {
                    RegistryKey deviceKey = VendorKey.OpenSubKey(@"Devices");

                    if (FindDevice(deviceKey, DeviceName))
                        return TrdmDeviceType.DiNi;
                }
                if (key.CompareTo(@"diniusb") == 0)
                {
                    RegistryKey deviceKey = VendorKey.OpenSubKey(@"Devices");

                    if (FindDevice(deviceKey, DeviceName))
                        return TrdmDeviceType.DiNi;
                }
                // Order matters here. A name under Devices\GDM5600 returns GDM5600 before the
                // Geodimeter child is checked for GDM3600. A vendor key named Geodimeter
                // lowercases to geodimeter and matches this branch.
                if (key.CompareTo(@"geodimeter") == 0)
                {
                    RegistryKey deviceKey = VendorKey.OpenSubKey(@"Devices");

                    if (FindDevice(deviceKey, @"GDM5600", DeviceName))
                        return TrdmDeviceType.GDM5600;

                    RegistryKey _3600Key = deviceKey.OpenSubKey(@"Geodimeter");

                    if ((_3600Key != null) && (FindDevice(_3600Key, DeviceName)))
                        return TrdmDeviceType.GDM3600;
                }
                // Checked in the order PCCard, SurveyController, TSCeController, so a name listed
                // under more than one of them returns the first.
                if (key.CompareTo(@"survey controller") == 0)
                {
                    RegistryKey deviceKey = VendorKey.OpenSubKey(@"Devices");

                    if (FindDevice(deviceKey, @"PCCard", DeviceName))
                        return TrdmDeviceType.PcCard;

                    if (FindDevice(deviceKey, @"SurveyController", DeviceName))
                        return TrdmDeviceType.SurvayController;

                    RegistryKey TSCeKey = deviceKey.OpenSubKey(@"TSCeController");

                    if ((TSCeKey != null) && (FindDevice(TSCeKey, DeviceName)))
                        return TrdmDeviceType.TSCe;
                }
                if (key.CompareTo(@"brimeto digital fieldbook") == 0)
                {
                    RegistryKey deviceKey = VendorKey.OpenSubKey(@"Devices");

                    if (FindDevice(deviceKey, @"BrimetoDigitalFieldbook", DeviceName))
                        return TrdmDeviceType.BrimetoDigitalFieldbook;

                    RegistryKey PCCardKey = deviceKey.OpenSubKey(@"BrimetoDigitalFieldbookPCCard");

                    if ((PCCardKey != null) && (FindDevice(PCCardKey, DeviceName)))
                        return TrdmDeviceType.BrimetoDigitalFieldbookPCCard;
                }
                if (key.CompareTo(@"tds3600/5600") == 0)
                {
                    RegistryKey deviceKey = VendorKey.OpenSubKey(@"Devices");

                    if (FindDevice(deviceKey, @"TDS3600", DeviceName))
                        return TrdmDeviceType.TDS3600;

                    RegistryKey TDS5600Key = deviceKey.OpenSubKey(@"TDS5600");

                    if ((TDS5600Key != null) && (FindDevice(TDS5600Key, DeviceName)))
                        return TrdmDeviceType.TDS5600;
                }
                if (key.CompareTo(@"tdsranger") == 0)
                {
                    RegistryKey deviceKey = VendorKey.OpenSubKey(@"Devices");

                    if (FindDevice(deviceKey, @"TDS Ranger", DeviceName))
                        return TrdmDeviceType.TDSRanger;

                    RegistryKey tdsKey = deviceKey.OpenSubKey(@"TDSCe Ranger");

                    if ((tdsKey != null) && (FindDevice(tdsKey, DeviceName)))
                        return TrdmDeviceType.TDSCe;
                }
                // Elta3600, Elta5600 and EltaGPS are tried in that order, and the first child
                // listing the name wins.
                if (key.CompareTo(@"zeiss") == 0)
                {
                    RegistryKey deviceKey = VendorKey.OpenSubKey(@"Devices");

                    if (FindDevice(deviceKey, @"Elta3600", DeviceName))
                        return TrdmDeviceType.Elta3600;

                    if (FindDevice(deviceKey, @"Elta5600", DeviceName))
                        return TrdmDeviceType.Elta5600;

                    if (FindDevice(deviceKey, @"EltaGPS", DeviceName))
                        return TrdmDeviceType.EltaGPS;
                }
                // The Ce child is tried before XModem.
                if (key.CompareTo(@"gisdatalogger") == 0)
                {
                    RegistryKey deviceKey = VendorKey.OpenSubKey(@"Devices");

                    if (FindDevice(deviceKey, @"Ce", DeviceName))
                        return TrdmDeviceType.GisCe;

                    if (FindDevice(deviceKey, @"XModem", DeviceName))
                        return TrdmDeviceType.GisXModem;
                }
                if (key.CompareTo(@"gps receiver (series 5000)") == 0)
                {
                    RegistryKey deviceKey = VendorKey.OpenSubKey(@"Devices");

                    if (FindDevice(deviceKey, @"GPSReceiverSeries5000", DeviceName))
                        return TrdmDeviceType.GPSReceiverSeries5000;
                }
                if (key.CompareTo(@"gps receiver (epoch)") == 0)
                {
                    RegistryKey deviceKey = VendorKey.OpenSubKey(@"Devices");

                    if (FindDevice(deviceKey, @"GPSReceiverEpoch", DeviceName))
                        return TrdmDeviceType.GPSReceiverEpoch;
                }
                if (key.CompareTo(@"general survey") == 0)
                {
                    RegistryKey deviceKey = VendorKey.OpenSubKey(@"Devices");

                    RegistryKey GeneralSurveyKey = deviceKey.OpenSubKey(@"generalsurvey");

                    if ((GeneralSurveyKey != null) && (FindDevice(GeneralSurveyKey, DeviceName)))
                        return TrdmDeviceType.GeneralSurvey;
                }
            }
            return TrdmDeviceType.Unknown;
        }

        /// <summary>
        /// Opens the named child of classKey and searches that child's subkeys. A missing child
        /// gives false instead of an exception.
        /// </summary>
        private bool FindDevice(RegistryKey classKey, string DeviceType, string DeviceName)
        {
            RegistryKey devKey = classKey.OpenSubKey(DeviceType);

            if (devKey == null)
                return false;

            return FindDevice(devKey, DeviceName);
        }

        /// <summary>
        /// Matches DeviceName exactly against subkey names, ignoring case by lowercasing both
        /// sides. For example, subkey TSC1 matches "tsc1". Stops at the first match, and a key with
        /// no subkeys gives false. DeviceName must not be null. Lowering keys[i] changes only the
        /// local array.
        /// </summary>
        private bool FindDevice(RegistryKey devKey, string DeviceName)
        {
            bool bRetVal = false;

            string[] keys = devKey.GetSubKeyNames();

            for (int i = 0; i < keys.Length; i++)
            {
                keys[i] = keys[i].ToLower();

                if (keys[i].ToLower().CompareTo(DeviceName.ToLower()) == 0)
                {
                    bRetVal = true;
                    break;
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Copies the boxes out of the shared upload list in list order.
        /// </summary>
        private ValueType[] GetUploadInfo()
        {
            ValueType[] aFTI = new ValueType[m_UploadInfo.Count];

            for (int i = 0; i < m_UploadInfo.Count; i++)
                aFTI[i] = (ValueType)m_UploadInfo[i];

            return aFTI;
        }

        // Private variables

        private bool m_Initialized;

        /// <summary>
        /// Created by Initialize and freed by Quit. Methods that dereference it must run between
        /// those two calls.
        /// </summary>
        unsafe private nativeTrdm* m_NativeTrdm;

        private IntPtr m_hParentWindow;

        /// <summary>
        /// Created once in the constructor and reused by every ListDirectory call.
        /// </summary>
        private ArrayList m_UploadInfo;
        private ArrayList m_DownloadInfo;

        private TrdmDeviceType m_Type;
        private int m_Id;
    }

    #endregion
}
