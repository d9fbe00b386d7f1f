using System;
using System.Runtime.InteropServices;

namespace Brimeto.BelreVo
{
    // The native half of SelectFiles: an unmanaged struct that holds the Remote Device Manager's
    // select-files object through a GC handle (gcroot in the original).
    internal unsafe struct nativeSelectFiles
    {
        private GCHandle m_SelectFiles;

        public static nativeSelectFiles* New()
        {
            nativeSelectFiles* pSelectFiles = (nativeSelectFiles*)Marshal.AllocHGlobal(sizeof(nativeSelectFiles));

            pSelectFiles->m_SelectFiles = GCHandle.Alloc(new RemoteDeviceManagerLib.SelectFiles());

            return pSelectFiles;
        }
    }
}
