/*
 * Declares placeholder types so that signatures naming native ATL, C runtime and Windows types
 * compile in managed code. The exception classes, ModuleUninitializer and Progress.State carry
 * members; the structs have none, so they serve as names and pointer targets only.
 */
using System;
using System.Runtime.InteropServices;

// The native types that Module1 uses, declared the way the module uses them: it only points at
// most of them, so they are empty structs here.

namespace ATL
{
    /// <summary>
    /// Like every empty struct here, sizeof gives one byte, so these cannot be laid out or copied
    /// as their native counterparts.
    /// </summary>
    internal struct CStringA { }
    /// <summary>
    /// The nested structs keep the native nested names, such as CSimpleMap.KeyWrapper.
    /// </summary>
    internal struct CSimpleMap
    {
        internal struct KeyWrapper { }
        internal struct ValueWrapper { }
    }
    internal struct CRegKey { }
    internal struct CRegObject { }
    internal struct CRegParser
    {
        internal struct CParseBuffer { }
    }
    internal struct CExpansionVector { }
    internal struct CComModule { }
    internal struct CAtlModule { }
    internal struct CAtlModuleT { }
    internal struct CComAutoCriticalSection { }
    internal struct CComAutoDeleteCriticalSection { }
    internal struct CComSafeDeleteCriticalSection { }
    internal struct CComPtrUnknown { }
    internal struct CComPtrSelectFiles { }
    internal struct CTempBufferChar256 { }
    internal struct CTempBufferChar1024 { }
    internal struct CTempBufferByte256 { }
    internal struct _ATL_REGMAP_ENTRY { }
    internal struct _ATL_SAFE_ALLOCA_IMPL
    {
        internal struct CAtlSafeAllocBufferManager
        {
            internal struct CAtlSafeAllocBufferNode { }
        }
    }
    internal struct CException { }
    internal struct CFile { }
}

namespace CrtImplementationDetails
{
    /// <summary>
    /// A message, optionally with the inner exception that caused it.
    /// </summary>
    internal class ModuleLoadException : Exception
    {
        public ModuleLoadException(string message) : base(message)
        {
        }

        public ModuleLoadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// The inner exception goes to the base class, while the second exception is kept
        /// separately in NestedException.
        /// </summary>
        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
        {
            NestedException = nestedException;
        }

        /// <summary>
        /// A public field, set here only by the constructor.
        /// </summary>
        public Exception NestedException;
    }

    internal class ModuleUninitializer
    {
        /// <summary>
        /// One shared instance, created when the type is first initialized.
        /// </summary>
        internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        /// <summary>
        /// Each call adds to the current AppDomain's DomainUnload event, so a handler added twice
        /// runs twice. Nothing here removes a handler.
        /// </summary>
        internal void AddHandler(EventHandler handler)
        {
            AppDomain.CurrentDomain.DomainUnload += handler;
        }
    }

    internal struct LanguageSupport { }
    internal class ThisModule { }
    internal class Progress
    {
        internal enum State
        {
            /// <summary>
            /// The values follow declaration order: NotStarted is 0, Started 1 and Finished 2.
            /// </summary>
            NotStarted,
            Started,
            Finished
        }
    }
}

/// <summary>
/// The status and completion types below have no members and serve only as names.
/// </summary>
internal struct CASyncStatus { }
internal struct CConnectStatus { }
internal struct CDownloadStatus { }
internal struct CConvertStatus { }
internal struct CListDirStatus { }
internal struct CAsyncComplete { }
internal struct CAsyncCompleteImpl { }
internal struct CAsyncCompleteObject { }
internal struct CAsyncConnectComplete { }
internal struct CAsyncConnectCompleteImpl { }
internal struct CAsyncConnectCompleteObject { }
internal struct CAsyncDownloadComplete { }
internal struct CAsyncDownloadCompleteImpl { }
internal struct CAsyncDownloadCompleteObject { }
internal struct CAsyncConvertComplete { }
internal struct CAsyncConvertCompleteImpl { }
internal struct CAsyncConvertCompleteObject { }
internal struct CAsyncListDirComplete { }
internal struct CAsyncListDirCompleteImpl { }
internal struct CAsyncListDirCompleteObject { }
internal struct CConvertToDevFileInfo { }
internal struct CConvertToPCFileInfo { }
internal struct CFileTransferInfo { }
internal struct CCursorWait { }
internal struct CSelectFilesPtr { }
internal struct ISelectFilesPtr { }
internal struct WideStringList { }
internal struct GcRootString { }

internal struct IConnectedRemoteDevice { }
internal struct ISelectFiles { }
internal struct SStatusInfo { }
internal struct SDirectoryContents { }
internal struct SDownloadedFilesList { }
internal struct SFileTransferInfo { }

/// <summary>
/// Window, icon, instance, registry key and resource handles are used as pointers to these empty
/// structs.
/// </summary>
internal struct HWND__ { }
internal struct HICON__ { }
internal struct HINSTANCE__ { }
internal struct HKEY__ { }
internal struct HRSRC__ { }
// MSG: WaitWithMessageLoop keeps one on its stack, so it has the 32-bit size.
[StructLayout(LayoutKind.Sequential, Size = 28)]
internal struct tagMSG { }
internal struct _RTL_CRITICAL_SECTION { }
internal struct _SECURITY_ATTRIBUTES { }
internal struct _SHFILEOPSTRUCTA { }
internal struct _SYSTEMTIME { }
internal struct _GUID { }
internal struct _FILETIME { }
internal struct IUnknown { }
internal struct _EXCEPTION_POINTERS { }

/// <summary>
/// Its one member has the value 0, which is also the default of the enum.
/// </summary>
internal enum __enative_startup_state
{
    __uninitialized
}
