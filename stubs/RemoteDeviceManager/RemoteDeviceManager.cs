// Stand-in for the Brimeto Remote Device Manager, the COM server that BelreVo drives and that does
// not exist here: its devices are folders. The root is the folder that the environment variable
// BRIMETO_RDM_DEVICES names, else the folder Devices beside the program; each folder
// <root>/<DeviceClass>/<DeviceName> is one device, and its port is that folder's path.
using System;
using System.Collections.Generic;
using System.IO;

namespace RemoteDeviceManagerLib
{
    public class RemoteDeviceManager
    {
        public RemoteDeviceManager()
        {
            m_Root = Environment.GetEnvironmentVariable("BRIMETO_RDM_DEVICES");

            if (string.IsNullOrEmpty(m_Root))
                m_Root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Devices");
        }

        // The devices that the manager reaches, in ordinal order of class, then name; a device's id is
        // its number in that list, from 1.
        public RemoteDevice[] GetDevices()
        {
            List<RemoteDevice> devices = new List<RemoteDevice>();

            if (Directory.Exists(m_Root))
            {
                string[] classes = Directory.GetDirectories(m_Root);
                Array.Sort(classes, StringComparer.Ordinal);

                for (int i = 0; i < classes.Length; i++)
                {
                    string[] ports = Directory.GetDirectories(classes[i]);
                    Array.Sort(ports, StringComparer.Ordinal);

                    for (int j = 0; j < ports.Length; j++)
                        devices.Add(new RemoteDevice(ports[j], devices.Count + 1));
                }
            }

            return devices.ToArray();
        }

        // Connects to the first device; null when the root holds none.
        public RemoteDevice Connect()
        {
            RemoteDevice[] devices = GetDevices();

            return devices.Length > 0 ? devices[0] : null;
        }

        private string m_Root;
    }

    // The manager's select-files object.
    public class SelectFiles
    {
    }
}
