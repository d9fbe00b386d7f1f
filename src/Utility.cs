/*
 * Defines the device type codes that Trdm assigns from registry lookups, plus two plain records of
 * file transfer and file type fields.
 */
using System;


using System.Xml.Serialization;
using System.Xml.XPath;

namespace Brimeto.BelreVo
{
    /// <summary>
    /// Unknown is 0, so an unassigned field of this type reads as Unknown, as Trdm's device type
    /// does before a match.
    /// </summary>
    public enum TrdmDeviceType
    {
        GeneralSurvey = 23,
        FieldSurveyor = 22,
        BrimetoDigitalFieldbookPCCard = 21,
        BrimetoDigitalFieldbook = 20,
        GPSReceiverEpoch = 19,
        GPSReceiverSeries5000 = 18,
        GisXModem = 17,
        GisCe = 16,
        EltaGPS = 15,
        Elta5600 = 14,
        Elta3600 = 13,
        TDSCe = 12,
        TDSRanger = 11,
        TDS5600 = 10,
        TDS3600 = 9,
        TSCe = 8,
        SurvayController = 7,
        PcCard = 6,
        GDM3600 = 5,
        GDM5600 = 4,
        DiNi = 3,
        Nikon = 2,
        _3300 = 1,
        Unknown = 0
    }

    public struct TrdmFileTransferInfo
    {
        public String RemoteDrive;
        public String RemoteDirectory;
        public String SourceFileName;
        public String SourceFilePath;
        public String FileTypeRequired;
        public Int32 lVersionRequired;
    }

    /// <summary>
    /// GetDownloadInfo unboxes records of this type from Trdm's download list.
    /// </summary>
    public struct TrdmFileTypeInfo
    {
        public String SourceExtension;
        public String TargerExtension;
        public String Description;
        public Int32 VersionNumber;
        public String Name;
    }
}
