using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using ATL;
using CrtImplementationDetails;
using ModuleLoadExceptionHandlerException = CrtImplementationDetails.ModuleLoadExceptionHandlerException;
using ModuleLoadException = CrtImplementationDetails.ModuleLoadException;
using RuntimeHelpers = System.Runtime.CompilerServices.RuntimeHelpers;

internal partial class Module1
{
    /// <summary>
    /// Set to 1 by the first DomainUnload that gets past its guard, through Interlocked.Exchange,
    /// so the unload work runs at most once per domain.
    /// </summary>
    [FixedAddressValueType] internal static int uninitialized;
    /// <summary>
    /// The progress fields below start at Progress.State.NotStarted and are put back there by the
    /// matching Reset methods further down.
    /// </summary>
    [FixedAddressValueType] internal static Progress.State nativeProgress;
    [FixedAddressValueType] internal static bool isDefaultDomain;
    [FixedAddressValueType] internal static Progress.State perProcessProgress;
    /// <summary>
    /// DomainUnload does nothing while this is 0; ResetInitialized sets it back to 0.
    /// </summary>
    [FixedAddressValueType] internal static int initialized;
    [FixedAddressValueType] internal static Progress.State vtablesProgress;
    [FixedAddressValueType] internal static Progress.State perAppDomainProgress;
    /// <summary>
    /// Capacity of the per-domain exit list counted in 4-byte entries, not bytes;
    /// _initatexit_app_domain starts it at 32 to match its 128-byte block.
    /// </summary>
    [FixedAddressValueType] internal static uint __exit_list_size_app_domain;
    /// <summary>
    /// Begin and end of the per-domain exit list, stored only in EncodePointer form; _atexit_helper
    /// decodes both before use and re-encodes them after every append.
    /// </summary>
    [FixedAddressValueType] internal static unsafe delegate*<void>* __onexitbegin_app_domain;
    [FixedAddressValueType] internal static unsafe delegate*<void>* __onexitend_app_domain;
    /// <summary>
    /// Raw GCHandle value for the lock object, or null when no lock exists; GetLockHandle turns it
    /// back into a GCHandle and SetLockObject clears it before allocating a new one.
    /// </summary>
    [FixedAddressValueType] internal static unsafe void* lockHandle;
    /// <summary>
    /// Counts InitializeLock calls not yet matched by ReleaseLock; RemoveLockRef calls DestroyLock
    /// when it reaches 0, and AddLockRef resets it to 0 whenever it creates a new lock object.
    /// </summary>
    [FixedAddressValueType] internal static int lockRefCount;

    /// <summary>
    /// DecodePointer and EncodePointer are inverse pairs; the exit-list begin and end pointers are
    /// kept encoded and have to pass through DecodePointer before any arithmetic on them.
    /// </summary>
    [DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Ansi, ExactSpelling=false, EntryPoint="DecodePointer", SetLastError=false, PreserveSig=true), SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    public static extern unsafe void* DecodePointer(void* Ptr);

    [DllImport("MSVCR100.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi, ExactSpelling=false, EntryPoint="_encoded_null", SetLastError=false, PreserveSig=true), SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    public static extern unsafe void* _encoded_null();

    [DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Ansi, ExactSpelling=false, EntryPoint="EncodePointer", SetLastError=false, PreserveSig=true), SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    public static extern unsafe void* EncodePointer(void* Ptr);

    /// <summary>
    /// Two StringAssign overloads exist: this one copies one CStringA into another, the one taking
    /// sbyte* assigns from a narrow C string; both use the thiscall convention with the target as
    /// first argument.
    /// </summary>
    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.ThisCall, EntryPoint="??4CStringT@@@ATL@@QAEXABV01@@Z", SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe CStringA* StringAssign(CStringA* p0, CStringA* p1);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int WideCharToMultiByte(uint p0, uint p1, char* p2, [MarshalAs(UnmanagedType.I4)] int p3, sbyte* p4, [MarshalAs(UnmanagedType.I4)] int p5, sbyte* p6, int* p7);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int lstrlenW(char* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.ThisCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe CStringA* StringAssign(CStringA* p0, sbyte* p1);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void* CreateEventA(_SECURITY_ATTRIBUTES* p0, [MarshalAs(UnmanagedType.I4)] int p1, [MarshalAs(UnmanagedType.I4)] int p2, sbyte* p3);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int SetEvent(void* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern uint GetLastError();

    /// <summary>
    /// Two StringInit overloads exist, one building an empty CStringA in place and one copying from
    /// another CStringA; StringDestroy is the matching teardown.
    /// </summary>
    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.ThisCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe CStringA* StringInit(CStringA* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void* LocalFree(void* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void SysFreeString(char* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void AfxThrowOleException(int p0);

    /// <summary>
    /// Declared without a DllImport, so the runtime binds it as an unmanaged method of this module;
    /// SelectFilesPtrGet calls it when the held interface pointer is null.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _com_issue_error(int p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void delete(void* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void DeleteArray(void* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void AfxThrowMemoryException();

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int InterlockedIncrement(int* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int OleRun(IUnknown* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int CLSIDFromString(char* p0, _GUID* p1);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe HWND__* GetDesktopWindow();

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe char* lstrcpyW(char* p0, char* p1);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int DeleteFileW(char* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int CopyFileW(char* p0, char* p1, [MarshalAs(UnmanagedType.I4)] int p2);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void _wmakepath(char* p0, char* p1, char* p2, char* p3, char* p4);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int _wcsicmp(char* p0, char* p1);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void _wsplitpath(char* p0, char* p1, char* p2, char* p3, char* p4);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int FileTimeToSystemTime(_FILETIME* p0, _SYSTEMTIME* p1);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.ThisCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe CStringA* StringInit(CStringA* p0, CStringA* p1);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void* @new(uint p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void* LoadImageA(HINSTANCE__* p0, sbyte* p1, uint p2, [MarshalAs(UnmanagedType.I4)] int p3, [MarshalAs(UnmanagedType.I4)] int p4, uint p5);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int DestroyIcon(HICON__* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.ThisCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe sbyte* agg(CFile* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void CoUninitialize();

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int CoInitialize(void* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int SHFileOperationA(_SHFILEOPSTRUCTA* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int CoGetClassObject(_GUID* p0, uint p1, void* p2, _GUID* p3, void** p4);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int CLSIDFromProgID(char* p0, _GUID* p1);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int ReleaseCapture();

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe HICON__* LoadCursorA(HINSTANCE__* p0, sbyte* p1);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe HICON__* SetCursor(HICON__* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe HWND__* GetFocus();

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe HWND__* SetCapture(HWND__* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int CoCreateInstance(_GUID* p0, IUnknown* p1, uint p2, _GUID* p3, void** p4);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe uint GetModuleFileNameA(HINSTANCE__* p0, sbyte* p1, uint p2);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void* NewArray(uint p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void* _recalloc(void* p0, uint p1, uint p2);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe HINSTANCE__* LoadLibraryExA(sbyte* p0, void* p1, uint p2);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe HRSRC__* FindResourceA(HINSTANCE__* p0, sbyte* p1, sbyte* p2);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void* LoadResource(HINSTANCE__* p0, HRSRC__* p1);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe uint SizeofResource(HINSTANCE__* p0, HRSRC__* p1);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void* CoTaskMemAlloc(uint p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe byte* _mbsstr(byte* p0, byte* p1);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void* CoTaskMemRealloc(void* p0, uint p1);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int memcpy_s(void* p0, uint p1, void* p2, uint p3);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int RegDeleteValueA(HKEY__* p0, sbyte* p1);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int RegCreateKeyExA(HKEY__* p0, sbyte* p1, uint p2, sbyte* p3, uint p4, uint p5, _SECURITY_ATTRIBUTES* p6, HKEY__** p7, uint* p8);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int IsDBCSLeadByte(byte p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int _resetstkoflw();

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int VarUI4FromStr(char* p0, uint p1, uint p2, uint* p3);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void free(void* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void* malloc(uint p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.ThisCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void ExceptionDelete(CException* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int RegSetValueExA(HKEY__* p0, sbyte* p1, uint p2, uint p3, byte* p4, uint p5);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void AfxThrowInvalidArgException();

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int _mbsnbcpy_s(byte* p0, uint p1, byte* p2, uint p3);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int lstrcmpiA(sbyte* p0, sbyte* p1);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int RegOpenKeyExA(HKEY__* p0, sbyte* p1, uint p2, uint p3, HKEY__** p4);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int RegEnumKeyExA(HKEY__* p0, uint p1, sbyte* p2, uint* p3, uint* p4, sbyte* p5, uint* p6, _FILETIME* p7);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int RegQueryInfoKeyW(HKEY__* p0, char* p1, uint* p2, uint* p3, uint* p4, uint* p5, uint* p6, uint* p7, uint* p8, uint* p9, uint* p10, _FILETIME* p11);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int RegCloseKey(HKEY__* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe HINSTANCE__* GetModuleHandleA(sbyte* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int RegDeleteKeyA(HKEY__* p0, sbyte* p1);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int FreeLibrary(HINSTANCE__* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void RaiseException(uint p0, uint p1, uint p2, uint* p3);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int __CxxQueryExceptionSize();

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int __CxxDetectRethrow(void* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe sbyte* CharNextA(sbyte* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int MultiByteToWideChar(uint p0, uint p1, sbyte* p2, [MarshalAs(UnmanagedType.I4)] int p3, char* p4, [MarshalAs(UnmanagedType.I4)] int p5);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern uint GetCurrentProcessId();

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int SystemTimeToFileTime(_SYSTEMTIME* p0, _FILETIME* p1);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void GetSystemTime(_SYSTEMTIME* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe sbyte* lstrcatA(sbyte* p0, sbyte* p1);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe uint GetEnvironmentVariableA(sbyte* p0, sbyte* p1, uint p2);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int lstrlenA(sbyte* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe uint MsgWaitForMultipleObjectsEx(uint p0, void** p1, uint p2, uint p3, uint p4);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int PeekMessageA(tagMSG* p0, HWND__* p1, uint p2, uint p3, uint p4);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int IsWindowUnicode(HWND__* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int GetMessageW(tagMSG* p0, HWND__* p1, uint p2, uint p3);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int GetMessageA(tagMSG* p0, HWND__* p1, uint p2, uint p3);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int TranslateMessage(tagMSG* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int DispatchMessageW(tagMSG* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int DispatchMessageA(tagMSG* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe uint WaitForSingleObject(void* p0, uint p1);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void CoTaskMemFree(void* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int CloseHandle(void* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.ThisCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void StringDestroy(CStringA* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int InterlockedDecrement(int* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int InitializeCriticalSectionAndSpinCount(_RTL_CRITICAL_SECTION* p0, uint p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _getFiberPtrId();

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void _amsg_exit(int p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.StdCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void Sleep(uint p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void _cexit();

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void terminate();

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    /// <summary>
    /// Creates the completion event with default security, auto-reset and initially non-signalled,
    /// and stores the handle at offset 32 even when creation failed, leaving 0 there. Returns 0 on
    /// success, otherwise the last Win32 error turned into an HRESULT the same way as
    /// HResultFromWin32.
    /// </summary>
    internal static unsafe int AsyncStatusInit(CASyncStatus* self)
    {
        uint error;
        void* eventHandle;
        int result;

        result = 0;
        eventHandle = CreateEventA(null, 0, 0, null);
        *(int*)((nint)self + 32) = (int)eventHandle;
        if (eventHandle == null)
        {
            error = GetLastError();
            uint hr;
            // Values that are 0 or already negative pass through unchanged; a positive error code
            // gets 0x80070000 added to its low 16 bits, e.g. error 5 gives 0x80070005.
            if ((int)error <= 0)
            {
                hr = error;
            }
            else
            {
                hr = error & 65535u | 2147942400u;
            }

            result = (int)hr;
        }

        return result;
    }

    /// <summary>
    /// Reads the result of a finished operation under the object's lock. On success it moves the
    /// status info pointer at offset 44 to the caller and zeroes the stored copy, so a second call
    /// yields null; on failure it delegates to the two-argument overload to fill the error message.
    /// Returns the result code at offset 36 read after the lock is released.
    /// </summary>
    internal static unsafe int AsyncStatusGetStatus(CASyncStatus* self, SStatusInfo** ppStatusInfo, CStringA* strErrorMessage)
    {
        // The critical section sits at offset 4 of every status object; the Connect, Download,
        // Convert and ListDir variants lock the same place, which is why they can pass themselves
        // to the CASyncStatus helpers.
        CASyncStatus* section = (CASyncStatus*)((nint)self + 4);
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)section);
        // A result code of 0 or above counts as success; a negative HRESULT takes the
        // error-message path instead of handing out results.
        if (*(int*)((nint)self + 36) >= 0)
        {
            *(int*)ppStatusInfo = *(int*)((nint)self + 44);
            *(int*)((nint)self + 44) = 0;
        }
        else
        {
            AsyncStatusGetStatus(self, strErrorMessage);
        }

        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)section);
        return *(int*)((nint)self + 36);
    }

    /// <summary>
    /// Hands the results of a connect operation to the caller under the lock: the device interface
    /// pointer at offset 48 is moved and zeroed, the icon file name at 56 and device type at 60 are
    /// copied into the caller's strings, and the id at 68 and icon index at 64 are copied. On a
    /// negative result code only the error message is filled and the out parameters stay untouched.
    /// </summary>
    internal static unsafe int ConnectStatusGetResult(CConnectStatus* self, IConnectedRemoteDevice** ppDevice, CStringA* strIconFileName, CStringA* strDeviceType, int* lDeviceId, int* lIconIndex, CStringA* strErrorMessage)
    {
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 4));
        if (*(int*)((nint)self + 36) >= 0)
        {
            *(int*)ppDevice = *(int*)((nint)self + 48);
            *(int*)((nint)self + 48) = 0;
            // The strings are copied, not moved, so the status object keeps its own copies until
            // it is destroyed.
            StringAssign(strIconFileName, (CStringA*)((nint)self + 56));
            StringAssign(strDeviceType, (CStringA*)((nint)self + 60));
            *lDeviceId = *(int*)((nint)self + 68);
            *lIconIndex = *(int*)((nint)self + 64);
        }
        else
        {
            AsyncStatusGetStatus((CASyncStatus*)self, strErrorMessage);
        }

        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 4));
        return *(int*)((nint)self + 36);
    }

    /// <summary>
    /// Records the outcome of a download under the lock: AsyncStatusSetStatus stores the status
    /// info and result code, then the downloaded-files list pointer is kept at offset 48 for
    /// DownloadStatusGetResult to hand out. Returns the result code at offset 36.
    /// </summary>
    internal static unsafe int DownloadStatusSetComplete(CDownloadStatus* self, SStatusInfo* pStatusInfo, SDownloadedFilesList* pDownloadInfo)
    {
        CDownloadStatus* section = (CDownloadStatus*)((nint)self + 4);
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)section);
        AsyncStatusSetStatus((CASyncStatus*)self, pStatusInfo);
        *(int*)((nint)self + 48) = (int)pDownloadInfo;
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)section);
        return *(int*)((nint)self + 36);
    }

    /// <summary>
    /// Moves both the status info (offset 44) and the downloaded-files list (offset 48) to the
    /// caller and zeroes both stored pointers, so the caller becomes their only owner; on failure
    /// it fills the error message instead.
    /// </summary>
    internal static unsafe int DownloadStatusGetResult(CDownloadStatus* self, SStatusInfo** ppStatusInfo, SDownloadedFilesList** ppDownloadInfo, CStringA* strErrorMessage)
    {
        CDownloadStatus* section = (CDownloadStatus*)((nint)self + 4);
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)section);
        if (*(int*)((nint)self + 36) >= 0)
        {
            *(int*)ppStatusInfo = *(int*)((nint)self + 44);
            *(int*)ppDownloadInfo = *(int*)((nint)self + 48);
            *(int*)((nint)self + 44) = 0;
            *(int*)((nint)self + 48) = 0;
        }
        else
        {
            AsyncStatusGetStatus((CASyncStatus*)self, strErrorMessage);
        }

        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)section);
        return *(int*)((nint)self + 36);
    }

    /// <summary>
    /// Stores the outcome of a conversion under the lock: status info through AsyncStatusSetStatus,
    /// then the file count at offset 48 and the file array pointer at offset 52.
    /// </summary>
    internal static unsafe int ConvertStatusSetComplete(CConvertStatus* self, SStatusInfo* pStatusInfo, uint nNumFiles, SFileTransferInfo* pFiles)
    {
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 4));
        AsyncStatusSetStatus((CASyncStatus*)self, pStatusInfo);
        *(int*)((nint)self + 48) = (int)nNumFiles;
        *(int*)((nint)self + 52) = (int)pFiles;
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 4));
        return *(int*)((nint)self + 36);
    }

    /// <summary>
    /// Copies the status info pointer, file count and file array pointer to the caller and zeroes
    /// the two pointers at 44 and 52; the count at 48 keeps its value. On a negative result code
    /// only the error message is written.
    /// </summary>
    internal static unsafe int ConvertStatusGetResult(CConvertStatus* self, SStatusInfo** ppStatusInfo, uint* nNumFiles, SFileTransferInfo** ppFiles, CStringA* strErrorMessage)
    {
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 4));
        if (*(int*)((nint)self + 36) >= 0)
        {
            *(int*)ppStatusInfo = *(int*)((nint)self + 44);
            *(int*)nNumFiles = *(int*)((nint)self + 48);
            *(int*)ppFiles = *(int*)((nint)self + 52);
            *(int*)((nint)self + 44) = 0;
            *(int*)((nint)self + 52) = 0;
        }
        else
        {
            AsyncStatusGetStatus((CASyncStatus*)self, strErrorMessage);
        }

        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 4));
        return *(int*)((nint)self + 36);
    }

    /// <summary>
    /// Unlike the other SetComplete methods this one writes the success code 0 directly, stores the
    /// directory contents pointer at offset 48 and signals the event at offset 32 itself, all while
    /// holding the lock.
    /// </summary>
    internal static unsafe int ListDirStatusSetComplete(CListDirStatus* self, SDirectoryContents* pDirectoryContents)
    {
        CListDirStatus* section = (CListDirStatus*)((nint)self + 4);
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)section);
        *(int*)((nint)self + 36) = 0;
        *(int*)((nint)self + 48) = (int)pDirectoryContents;
        // Signalling inside the lock means a waiter woken by the event cannot enter
        // ListDirStatusGetResult until the contents pointer and result code are both in place.
        SetEvent((void*)(*(int*)((nint)self + 32)));
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)section);
        return *(int*)((nint)self + 36);
    }

    /// <summary>
    /// Moves the directory contents pointer at offset 48 to the caller and zeroes it; a negative
    /// result code fills the error message instead.
    /// </summary>
    internal static unsafe int ListDirStatusGetResult(CListDirStatus* self, SDirectoryContents** ppDirectoryContents, CStringA* strErrorMessage)
    {
        CListDirStatus* section = (CListDirStatus*)((nint)self + 4);
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)section);
        if (*(int*)((nint)self + 36) >= 0)
        {
            *(int*)ppDirectoryContents = *(int*)((nint)self + 48);
            *(int*)((nint)self + 48) = 0;
        }
        else
        {
            AsyncStatusGetStatus((CASyncStatus*)self, strErrorMessage);
        }

        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)section);
        return *(int*)((nint)self + 36);
    }

    /// <summary>
    /// Routes an HRESULT to an exception: the code that TempBuffer and SafeAlloc allocation use on
    /// a failed malloc becomes a memory exception, every other code an OLE exception carrying the
    /// HRESULT.
    /// </summary>
    internal static void ThrowHResult(int hr)
    {
        if (hr == -2147024882)
        {
            AfxThrowMemoryException();
        }

        AfxThrowOleException(hr);
    }

    /// <summary>
    /// Registers StaticCleanupA with the module's managed at-exit list, so it runs during module
    /// exit processing.
    /// </summary>
    internal static unsafe void RegisterStaticCleanupA()
    {
        _atexit_m((delegate*<void>)(&StaticCleanupA));
    }

    /// <summary>
    /// Blocks through WaitWithMessageLoop on the event handle stored at offset 32 by
    /// AsyncStatusInit.
    /// </summary>
    internal static unsafe void AsyncStatusWait(CASyncStatus* self)
    {
        WaitWithMessageLoop((void*)(*(int*)((nint)self + 32)));
    }

    /// <summary>
    /// Reads the result code without taking the lock.
    /// </summary>
    internal static unsafe int AsyncStatusGetResultCode(CASyncStatus* self)
    {
        return *(int*)((nint)self + 36);
    }

    /// <summary>
    /// The completion objects keep a pointer to their status object at offset 8; this handler
    /// forwards a status report there through AsyncStatusSetStatus.
    /// </summary>
    internal static unsafe int AsyncCompleteImplOnStatus(CAsyncCompleteImpl* self, SStatusInfo* pStatusInfo)
    {
        return AsyncStatusSetStatus((CASyncStatus*)(*(int*)((nint)self + 8)), pStatusInfo);
    }

    /// <summary>
    /// Forwards an error HRESULT and its wide message to the linked status object; every OnError
    /// handler below does the same.
    /// </summary>
    internal static unsafe int AsyncCompleteImplOnError(CAsyncCompleteImpl* self, int hrError, char* pwszErrorMessage)
    {
        return AsyncStatusSetError((CASyncStatus*)(*(int*)((nint)self + 8)), hrError, pwszErrorMessage);
    }

    /// <summary>
    /// Each Destroy method hands the object to its Release function, so teardown goes through the
    /// reference count rather than freeing directly.
    /// </summary>
    internal static unsafe void AsyncCompleteDestroy(CAsyncComplete* self)
    {
        ReleaseAsyncCompleteObject((CAsyncCompleteObject*)self);
    }

    /// <summary>
    /// Connect, download, convert and list-directory completions do not accept intermediate status
    /// reports; their OnStatus returns the same fixed negative HRESULT without touching the status
    /// object.
    /// </summary>
    internal static unsafe int AsyncConnectCompleteImplOnStatus(CAsyncConnectCompleteImpl* self, SStatusInfo* pStatusInfo)
    {
        return -2147467263;
    }

    internal static unsafe int AsyncConnectCompleteImplOnError(CAsyncConnectCompleteImpl* self, int hrError, char* pwszErrorMessage)
    {
        return AsyncStatusSetError((CASyncStatus*)(*(int*)((nint)self + 8)), hrError, pwszErrorMessage);
    }

    /// <summary>
    /// Passes the connected device, icon index, device id and the two wide strings straight to
    /// ConnectStatusSetComplete on the linked status object.
    /// </summary>
    internal static unsafe int AsyncConnectCompleteImplOnComplete(CAsyncConnectCompleteImpl* self, IConnectedRemoteDevice* pConnectedDevice, int lIconIndex, int lDeviceId, char* pwszIconFileName, char* pwszDeviceType)
    {
        return ConnectStatusSetComplete((CConnectStatus*)(*(int*)((nint)self + 8)), pConnectedDevice, lIconIndex, lDeviceId, pwszIconFileName, pwszDeviceType);
    }

    internal static unsafe void AsyncConnectCompleteDestroy(CAsyncConnectComplete* self)
    {
        ReleaseAsyncConnectCompleteObject((CAsyncConnectCompleteObject*)self);
    }

    internal static unsafe int AsyncDownloadCompleteImplOnStatus(CAsyncDownloadCompleteImpl* self, SStatusInfo* pStatusInfo)
    {
        return -2147467263;
    }

    internal static unsafe int AsyncDownloadCompleteImplOnError(CAsyncDownloadCompleteImpl* self, int hrError, char* pwszErrorMessage)
    {
        return AsyncStatusSetError((CASyncStatus*)(*(int*)((nint)self + 8)), hrError, pwszErrorMessage);
    }

    /// <summary>
    /// Passes the status info and downloaded-files list to DownloadStatusSetComplete on the linked
    /// status object.
    /// </summary>
    internal static unsafe int AsyncDownloadCompleteImplOnComplete(CAsyncDownloadCompleteImpl* self, SStatusInfo* pStatusInfo, SDownloadedFilesList* pDownloadInfo)
    {
        return DownloadStatusSetComplete((CDownloadStatus*)(*(int*)((nint)self + 8)), pStatusInfo, pDownloadInfo);
    }

    internal static unsafe void AsyncDownloadCompleteDestroy(CAsyncDownloadComplete* self)
    {
        ReleaseAsyncDownloadCompleteObject((CAsyncDownloadCompleteObject*)self);
    }

    internal static unsafe int AsyncConvertCompleteImplOnStatus(CAsyncConvertCompleteImpl* self, SStatusInfo* pStatusInfo)
    {
        return -2147467263;
    }

    internal static unsafe int AsyncConvertCompleteImplOnError(CAsyncConvertCompleteImpl* self, int hrError, char* pwszErrorMessage)
    {
        return AsyncStatusSetError((CASyncStatus*)(*(int*)((nint)self + 8)), hrError, pwszErrorMessage);
    }

    /// <summary>
    /// Passes the status info, file count and file array to ConvertStatusSetComplete on the linked
    /// status object.
    /// </summary>
    internal static unsafe int AsyncConvertCompleteImplOnComplete(CAsyncConvertCompleteImpl* self, SStatusInfo* pStatusInfo, uint nNumFiles, SFileTransferInfo* pFiles)
    {
        return ConvertStatusSetComplete((CConvertStatus*)(*(int*)((nint)self + 8)), pStatusInfo, nNumFiles, pFiles);
    }

    internal static unsafe void AsyncConvertCompleteDestroy(CAsyncConvertComplete* self)
    {
        ReleaseAsyncConvertCompleteObject((CAsyncConvertCompleteObject*)self);
    }

    internal static unsafe int AsyncListDirCompleteImplOnStatus(CAsyncListDirCompleteImpl* self, SStatusInfo* pStatusInfo)
    {
        return -2147467263;
    }

    internal static unsafe int AsyncListDirCompleteImplOnError(CAsyncListDirCompleteImpl* self, int hrError, char* pwszErrorMessage)
    {
        return AsyncStatusSetError((CASyncStatus*)(*(int*)((nint)self + 8)), hrError, pwszErrorMessage);
    }

    /// <summary>
    /// Passes the directory contents to ListDirStatusSetComplete, which also signals the waiter.
    /// </summary>
    internal static unsafe int AsyncListDirCompleteImplOnComplete(CAsyncListDirCompleteImpl* self, SDirectoryContents* pDirectoryContents)
    {
        return ListDirStatusSetComplete((CListDirStatus*)(*(int*)((nint)self + 8)), pDirectoryContents);
    }

    internal static unsafe void AsyncListDirCompleteDestroy(CAsyncListDirComplete* self)
    {
        ReleaseAsyncListDirCompleteObject((CAsyncListDirCompleteObject*)self);
    }

    /// <summary>
    /// Finds the end of a null-terminated wide string: with bAfter false it returns the address of
    /// the terminator, with bAfter true the character after it. For "ab" that is element 2 or
    /// element 3; an empty string returns the start or the next element.
    /// </summary>
    internal static unsafe char* StrendW(char* pwszString, [MarshalAs(UnmanagedType.I1)] bool bAfter)
    {
        char* end = pwszString;
        // Steps in 2-byte units because each char is a UTF-16 code unit; the check up front keeps
        // an empty string from being scanned past its terminator.
        if (*(ushort*)pwszString != 0)
        {
            ushort ch;
            do
            {
                end = (char*)((nint)end + 2);
                ch = *(ushort*)end;
            } while (ch != 0);
        }

        if (bAfter)
        {
            // Stepping past the terminator lands on the first character of the next string in a
            // double-null-terminated list.
            end = (char*)((nint)end + 2);
        }

        return end;
    }

    /// <summary>
    /// Puts back the cursor handle saved in the first field and releases mouse capture.
    /// </summary>
    internal static unsafe void CursorWaitRestore(CCursorWait* self)
    {
        SetCursor((HICON__*)(*(int*)self));
        ReleaseCapture();
    }

    internal static unsafe CSelectFilesPtr* SelectFilesPtrInit(CSelectFilesPtr* self)
    {
        *(int*)self = 0;
        return self;
    }

    /// <summary>
    /// Registers StaticCleanupB with the module's managed at-exit list.
    /// </summary>
    internal static unsafe void RegisterStaticCleanupB()
    {
        _atexit_m((delegate*<void>)(&StaticCleanupB));
    }

    /// <summary>
    /// The AddRef methods bump the count at offset 4 with a plain, non-interlocked add and return
    /// the new value, so calls on one object from several threads are not serialized here.
    /// </summary>
    internal static unsafe uint AsyncCompleteObjectAddRef(CAsyncCompleteObject* self)
    {
        *(int*)((nint)self + 4) = *(int*)((nint)self + 4) + 1;
        return (uint)(*(int*)((nint)self + 4));
    }

    internal static unsafe uint AsyncConnectCompleteObjectAddRef(CAsyncConnectCompleteObject* self)
    {
        *(int*)((nint)self + 4) = *(int*)((nint)self + 4) + 1;
        return (uint)(*(int*)((nint)self + 4));
    }

    internal static unsafe uint AsyncDownloadCompleteObjectAddRef(CAsyncDownloadCompleteObject* self)
    {
        *(int*)((nint)self + 4) = *(int*)((nint)self + 4) + 1;
        return (uint)(*(int*)((nint)self + 4));
    }

    internal static unsafe uint AsyncConvertCompleteObjectAddRef(CAsyncConvertCompleteObject* self)
    {
        *(int*)((nint)self + 4) = *(int*)((nint)self + 4) + 1;
        return (uint)(*(int*)((nint)self + 4));
    }

    internal static unsafe uint AsyncListDirCompleteObjectAddRef(CAsyncListDirCompleteObject* self)
    {
        *(int*)((nint)self + 4) = *(int*)((nint)self + 4) + 1;
        return (uint)(*(int*)((nint)self + 4));
    }

    /// <summary>
    /// Returns the held interface pointer, first raising a COM error through _com_issue_error when
    /// it is null.
    /// </summary>
    internal static unsafe ISelectFiles* SelectFilesPtrGet(ISelectFilesPtr* self)
    {
        uint pInterface = (uint)(*(int*)self);
        if (pInterface == 0)
        {
            _com_issue_error(-2147467261);
        }

        return (ISelectFiles*)pInterface;
    }

    /// <summary>
    /// Starts an empty string list: the single field holds the buffer pointer, 0 meaning no list.
    /// </summary>
    internal static unsafe WideStringList* StringListInit(WideStringList* self)
    {
        *(int*)self = 0;
        return self;
    }

    /// <summary>
    /// Frees the buffer as an array without clearing the field.
    /// </summary>
    internal static unsafe void StringListFree(WideStringList* self)
    {
        DeleteArray((void*)(*(int*)self));
    }

    /// <summary>
    /// Hands the buffer to the caller and clears the field, so StringListFree afterwards has
    /// nothing to free.
    /// </summary>
    internal static unsafe char* StringListDetach(WideStringList* self)
    {
        int list = *(int*)self;
        *(int*)self = 0;
        return (char*)list;
    }

    /// <summary>
    /// Measures a double-null-terminated wide string list in bytes, both terminators included; a
    /// null buffer gives 0. For "a\0bc\0\0" the scan stops at element 5, giving 5*2+2 = 12 bytes.
    /// </summary>
    internal static unsafe uint StringListByteLength(WideStringList* self)
    {
        char* pwszString;
        char* ptr = *(char**)self;
        ushort ch;
        uint byteLength = 0;
        if (ptr != null)
        {
            pwszString = ptr;
            ch = *(ushort*)ptr;
            // The outer loop moves across one string per pass; the inner loop skips its
            // characters, and the step after it lands on the next string's first character or on
            // the final terminator.
            do
            {
                if (ch != 0)
                {
                    do
                    {
                        pwszString = (char*)((nint)pwszString + 2);
                        ch = *(ushort*)pwszString;
                    } while (ch != 0);
                }

                pwszString = (char*)((nint)pwszString + 2);
                ch = *(ushort*)pwszString;
            } while (ch != 0);

            // The scan stops on the closing terminator, so 2 more bytes count it.
            byteLength = (uint)((nint)pwszString - (nint)ptr + 2);
        }

        return byteLength;
    }

    /// <summary>
    /// Same scan as StringListByteLength over a raw pointer, but returns the size in characters by
    /// halving the byte count: "a\0bc\0\0" gives 12 bytes and so 6 characters.
    /// </summary>
    internal static unsafe uint StringListCharCount(char* pszStringList)
    {
        char* pwszString;
        ushort ch;
        uint byteLength = 0;
        if (pszStringList != null)
        {
            pwszString = pszStringList;
            ch = *(ushort*)pszStringList;
            do
            {
                if (ch != 0)
                {
                    do
                    {
                        pwszString = (char*)((nint)pwszString + 2);
                        ch = *(ushort*)pwszString;
                    } while (ch != 0);
                }

                pwszString = (char*)((nint)pwszString + 2);
                ch = *(ushort*)pwszString;
            } while (ch != 0);

            byteLength = (uint)((nint)pwszString - (nint)pszStringList + 2);
        }

        return byteLength >> 1;
    }

    /// <summary>
    /// Frees the five CoTaskMem allocations held at offsets 0, 4, 16, 28 and 32; CoTaskMemFree
    /// ignores null, so unset fields are fine. Fields are not cleared afterwards.
    /// </summary>
    internal static unsafe void ConvertToDevFileInfoFree(CConvertToDevFileInfo* self)
    {
        CoTaskMemFree((void*)(*(int*)self));
        CoTaskMemFree((void*)(*(int*)((nint)self + 4)));
        CoTaskMemFree((void*)(*(int*)((nint)self + 16)));
        CoTaskMemFree((void*)(*(int*)((nint)self + 28)));
        CoTaskMemFree((void*)(*(int*)((nint)self + 32)));
    }

    /// <summary>
    /// Frees the five CoTaskMem-allocated fields at offsets 0 to 16.
    /// </summary>
    internal static unsafe void FileTransferInfoFree(CFileTransferInfo* self)
    {
        CoTaskMemFree((void*)(*(int*)self));
        CoTaskMemFree((void*)(*(int*)((nint)self + 4)));
        CoTaskMemFree((void*)(*(int*)((nint)self + 8)));
        CoTaskMemFree((void*)(*(int*)((nint)self + 12)));
        CoTaskMemFree((void*)(*(int*)((nint)self + 16)));
    }

    /// <summary>
    /// Frees only the three CoTaskMem-allocated fields at offsets 8, 20 and 24.
    /// </summary>
    internal static unsafe void ConvertToPCFileInfoFree(CConvertToPCFileInfo* self)
    {
        CoTaskMemFree((void*)(*(int*)((nint)self + 8)));
        CoTaskMemFree((void*)(*(int*)((nint)self + 20)));
        CoTaskMemFree((void*)(*(int*)((nint)self + 24)));
    }

    internal static unsafe void AtlModuleDestroy(CAtlModuleT* self)
    {
        AtlModuleTerm((CAtlModule*)self);
    }

    /// <summary>
    /// The module lock count at offset 8 is changed only through InterlockedIncrement and
    /// InterlockedDecrement, each returning the new value.
    /// </summary>
    internal static unsafe int AtlModuleLock(CAtlModule* self)
    {
        return InterlockedIncrement((int*)((nint)self + 8));
    }

    internal static unsafe int AtlModuleUnlock(CAtlModule* self)
    {
        return InterlockedDecrement((int*)((nint)self + 8));
    }

    internal static unsafe int AtlModuleGetLockCount(CAtlModule* self)
    {
        return *(int*)((nint)self + 8);
    }

    /// <summary>
    /// The D variants return a fixed negative HRESULT for both resource-id and resource-name forms;
    /// only the S variants reach AtlModuleUpdateRegistryFromResourceS.
    /// </summary>
    internal static unsafe int ComModuleUpdateRegistryFromResourceD(CComModule* self, uint nResID, [MarshalAs(UnmanagedType.I4)] int bRegister, _ATL_REGMAP_ENTRY* pMapEntries)
    {
        return -2147467259;
    }

    internal static unsafe int ComModuleUpdateRegistryFromResourceD(CComModule* self, sbyte* lpszRes, [MarshalAs(UnmanagedType.I4)] int bRegister, _ATL_REGMAP_ENTRY* pMapEntries)
    {
        return -2147467259;
    }

    internal static unsafe int ComModuleUpdateRegistryFromResourceS(CComModule* self, uint nResID, [MarshalAs(UnmanagedType.I4)] int bRegister, _ATL_REGMAP_ENTRY* pMapEntries)
    {
        return AtlModuleUpdateRegistryFromResourceS((CAtlModule*)self, nResID, bRegister, pMapEntries);
    }

    /// <summary>
    /// The registry object is not reference-counted here: QueryInterface always fails, AddRef
    /// always reports 1 and Release always reports 0, and none of them touches the object.
    /// </summary>
    internal static unsafe int RegObjectQueryInterface(CRegObject* self, _GUID* riid, void** ppvObject)
    {
        return -2147467263;
    }

    internal static unsafe uint RegObjectAddRef(CRegObject* self)
    {
        return 1u;
    }

    internal static unsafe uint RegObjectRelease(CRegObject* self)
    {
        return 0u;
    }

    /// <summary>
    /// Map layout: key array at offset 0, value array at offset 4, count at offset 8. Both arrays
    /// are freed and nulled when present, and the count is reset to 0 in every case.
    /// </summary>
    internal static unsafe void SimpleMapRemoveAll(CSimpleMap* self)
    {
        uint values;
        uint keys = (uint)(*(int*)self);
        if (keys != 0)
        {
            free((void*)keys);
            *(int*)self = 0;
        }

        values = (uint)(*(int*)((nint)self + 4));
        if (values != 0)
        {
            free((void*)values);
            *(int*)((nint)self + 4) = 0;
        }

        *(int*)((nint)self + 8) = 0;
    }

    /// <summary>
    /// The byte at offset 24 records whether RegObjectFinalConstruct finished initializing the
    /// critical section; it is cleared before deleting so a repeat call does nothing.
    /// </summary>
    internal static unsafe void AutoDeleteCriticalSectionTerm(CComAutoDeleteCriticalSection* self)
    {
        CComAutoDeleteCriticalSection* ptr = (CComAutoDeleteCriticalSection*)((nint)self + 24);
        if (*(byte*)ptr != 0)
        {
            *(sbyte*)ptr = 0;
            DeleteCriticalSection((_RTL_CRITICAL_SECTION*)self);
        }
    }

    /// <summary>
    /// Holds the object's critical section at offset 16 while ExpansionVectorClear empties the
    /// expansion vector at offset 4, and returns its result.
    /// </summary>
    internal static unsafe int RegObjectClearReplacements(CRegObject* self)
    {
        CRegObject* section = (CRegObject*)((nint)self + 16);
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)section);
        int result = ExpansionVectorClear((CExpansionVector*)((nint)self + 4));
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)section);
        return result;
    }

    /// <summary>
    /// Initializes the critical section at offset 16 with spin count 0 and, when that works, sets
    /// the flag byte at offset 40 that AutoDeleteCriticalSectionTerm checks. Returns 0 or the last
    /// error turned into an HRESULT.
    /// </summary>
    internal static unsafe int RegObjectFinalConstruct(CRegObject* self)
    {
        int hr;
        uint error;
        int result;
        CComSafeDeleteCriticalSection* ptr = (CComSafeDeleteCriticalSection*)((nint)self + 16);
        result = 0;
        if (InitializeCriticalSectionAndSpinCount((_RTL_CRITICAL_SECTION*)ptr, 0u) == 0)
        {
            error = GetLastError();
            if ((int)error <= 0)
            {
                hr = (int)error;
            }
            else
            {
                hr = (int)error & 65535 | -2147024896;
            }

            result = hr;
            // Returns early only on a negative HRESULT; if the last error is 0 the result stays 0
            // and the flag is still set.
            if (hr < 0)
            {
                return result;
            }
        }

        *(sbyte*)((nint)ptr + 24) = 1;
        return result;
    }

    /// <summary>
    /// Copies a wide string including its terminator into dest, maxSize being the destination
    /// capacity in characters. "abc" needs 8 bytes, which fits maxSize 4 (8 bytes) but fails for
    /// maxSize 3 (6 bytes). Returns true only when memcpy_s reports 0.
    /// </summary>
    [return: MarshalAs(UnmanagedType.I1)]
    internal static unsafe bool ocscpy_s(char* dest, uint maxSize, char* src)
    {
        int length = lstrlenW(src);
        return memcpy_s(dest, maxSize << 1, src, (uint)(length * 2 + 2)) == 0;
    }

    /// <summary>
    /// Both Release helpers free the held pointer with DeleteArray and then clear the field.
    /// </summary>
    internal static unsafe void UnknownPtrRelease(CComPtrUnknown* self)
    {
        DeleteArray((void*)(*(int*)self));
        *(int*)self = 0;
    }

    internal static unsafe void SelectFilesPtrRelease(CComPtrSelectFiles* self)
    {
        DeleteArray((void*)(*(int*)self));
        *(int*)self = 0;
    }

    internal static unsafe void KeyWrapperDelete(void* pointer, sbyte** pKey)
    {
    }

    internal static unsafe void ValueWrapperDelete(void* pointer, char** pValue)
    {
    }

    /// <summary>
    /// Writes the key and value pointers into slot nIndex of the two arrays; the slot offset is
    /// nIndex*4 because each entry is one 32-bit pointer.
    /// </summary>
    internal static unsafe void SimpleMapInternalSetAtIndex(CSimpleMap* self, int nIndex, sbyte** key, char** val)
    {
        int num = nIndex * 4;
        CSimpleMap.KeyWrapper* ptr = (CSimpleMap.KeyWrapper*)(num + *(int*)self);
        bool flag = false;
        try
        {
            if (ptr != null)
            {
                *(int*)ptr = *(int*)key;
            }

            flag = true;
        }
        finally
        {
            if (!flag)
            {
                KeyWrapperDelete(ptr, (sbyte**)(*(int*)self + nIndex * 4));
            }
        }

        CSimpleMap.ValueWrapper* ptr2 = (CSimpleMap.ValueWrapper*)(*(int*)((nint)self + 4) + num);
        bool flag2 = false;
        try
        {
            if (ptr2 != null)
            {
                *(int*)ptr2 = *(int*)val;
            }

            flag2 = true;
        }
        finally
        {
            if (!flag2)
            {
                ValueWrapperDelete(ptr2, (char**)(*(int*)((nint)self + 4) + nIndex * 4));
            }
        }
    }

    /// <summary>
    /// Appends one entry by growing the key array and then the value array to count+1 slots with
    /// _recalloc, storing the pair at index count, then incrementing the count. Returns 1 on
    /// success and 0 if either growth fails, in which case the count is unchanged.
    /// </summary>
    internal static unsafe int SimpleMapAdd(CSimpleMap* self, sbyte** key, char** val)
    {
        char** ptr2;
        sbyte** ptr = (sbyte**)_recalloc((void*)(*(int*)self), (uint)(*(int*)((nint)self + 8) + 1), 4u);
        if (ptr == null)
        {
            return 0;
        }

        *(int*)self = (int)ptr;
        ptr2 = (char**)_recalloc((void*)(*(int*)((nint)self + 4)), (uint)(*(int*)((nint)self + 8) + 1), 4u);
        if (ptr2 == null)
        {
            return 0;
        }

        *(int*)((nint)self + 4) = (int)ptr2;
        SimpleMapInternalSetAtIndex(self, *(int*)((nint)self + 8), key, val);
        *(int*)((nint)self + 8) = *(int*)((nint)self + 8) + 1;
        return 1;
    }

    /// <summary>
    /// TempBuffer layout: a data pointer at offset 0, then inline storage from offset 4 used for
    /// small requests.
    /// </summary>
    internal static unsafe void TempBuffer1024Free(CTempBufferChar1024* self)
    {
        free((void*)(*(int*)self));
    }

    /// <summary>
    /// Frees only when the data pointer was moved off the inline storage at offset 4, i.e. after a
    /// heap allocation.
    /// </summary>
    internal static unsafe void TempBuffer1024Destroy(CTempBufferChar1024* self)
    {
        if (!(*(int*)self == (nint)self + 4))
        {
            TempBuffer1024Free(self);
        }
    }

    /// <summary>
    /// Converts GetLastError into an HRESULT: 0 stays 0, error 2 becomes 0x80070002.
    /// </summary>
    internal static int HResultFromLastError()
    {
        uint error = GetLastError();
        uint result;
        if ((int)error <= 0)
        {
            result = error;
        }
        else
        {
            result = error & 65535u | 2147942400u;
        }

        return (int)result;
    }

    /// <summary>
    /// On malloc failure ThrowHResult raises the memory exception before the pointer is stored.
    /// </summary>
    internal static unsafe void TempBuffer1024AllocateHeap(CTempBufferChar1024* self, uint nBytes)
    {
        sbyte* ptr = (sbyte*)malloc(nBytes);
        if (ptr == null)
        {
            ThrowHResult(-2147024882);
        }

        *(int*)self = (int)ptr;
    }

    /// <summary>
    /// Returns storage for nElements bytes: up to 1024 it points the data field at the inline
    /// storage, above that it takes memory from malloc. A request for 1024 stays inline, 1025 goes
    /// to the heap and must be released with TempBuffer1024Destroy.
    /// </summary>
    internal static unsafe sbyte* TempBuffer1024Allocate(CTempBufferChar1024* self, uint nElements)
    {
        uint num = default(uint);
        ulong count = nElements;
        if (count <= uint.MaxValue)
        {
            num = (uint)count;
        }
        else
        {
            ThrowHResult(-2147024362);
        }

        if (num > 1024)
        {
            TempBuffer1024AllocateHeap(self, num);
        }
        else
        {
            *(int*)self = (int)((nint)self + 4);
        }

        return (sbyte*)(*(int*)self);
    }

    /// <summary>
    /// Sets up a parse buffer: position 0 at offset 0, capacity at offset 4 and a CoTaskMem block
    /// at offset 8. Any capacity under 100 is replaced by 1000, so 50 yields a 1000-byte buffer.
    /// The block starts with a terminating zero; if allocation fails the pointer stays null and no
    /// zero is written.
    /// </summary>
    internal static unsafe CRegParser.CParseBuffer* ParseBufferInit(CRegParser.CParseBuffer* self, int nInitial)
    {
        void* ptr;
        if (nInitial < 100)
        {
            nInitial = 1000;
        }

        *(int*)self = 0;
        *(int*)((nint)self + 4) = nInitial;
        ulong size = (uint)nInitial;
        uint cb;
        if (size <= uint.MaxValue)
        {
            cb = (uint)size;
            ptr = CoTaskMemAlloc(cb);
        }
        else
        {
            ptr = null;
        }

        *(int*)((nint)self + 8) = (int)ptr;
        if (ptr != null)
        {
            *(sbyte*)ptr = 0;
        }

        return self;
    }

    internal static unsafe void ParseBufferFree(CRegParser.CParseBuffer* self)
    {
        CoTaskMemFree((void*)(*(int*)((nint)self + 8)));
    }

    /// <summary>
    /// Multibyte-aware substring search, so a match cannot start in the middle of a double-byte
    /// character.
    /// </summary>
    internal static unsafe sbyte* _tcsstr(sbyte* _S, sbyte* _P)
    {
        return (sbyte*)_mbsstr((byte*)_S, (byte*)_P);
    }

    /// <summary>
    /// Reallocates room for nCount items of nSize bytes, computing the product in 64 bits and
    /// returning null when it exceeds 32 bits: 65536 * 65536 = 2^32 is refused. The original block
    /// is left untouched in that case.
    /// </summary>
    internal static unsafe void* CoTaskMemReallocArray(void* pvMemory, uint nCount, uint nSize)
    {
        ulong bytes = (ulong)nCount * (ulong)nSize;
        uint cbBytes;
        if (bytes <= uint.MaxValue)
        {
            cbBytes = (uint)bytes;
        }
        else
        {
            return null;
        }

        return CoTaskMemRealloc(pvMemory, cbBytes);
    }

    /// <summary>
    /// Maps memcpy_s result codes to MFC exceptions: 0 and 80 return normally, 12 raises a memory
    /// exception and every other code raises an invalid-argument exception.
    /// </summary>
    internal static unsafe void CheckedMemcpy(void* _S1, uint _S1max, void* _S2, uint _N)
    {
        switch (memcpy_s(_S1, _S1max, _S2, _N))
        {
            case 0:
            case 80:
                return;
            case 12:
                AfxThrowMemoryException();
                return;
            case 22:
            case 34:
                AfxThrowInvalidArgException();
                return;
            default:
                AfxThrowInvalidArgException();
                return;
        }
    }

    /// <summary>
    /// Appends one character, which may be one or two bytes; CharNextA gives its byte length.
    /// </summary>
    internal static unsafe int ParseBufferAddChar(CRegParser.CParseBuffer* self, sbyte* pch)
    {
        int num = (int)((nint)CharNextA(pch) - (nint)pch);
        return ParseBufferAddString(self, pch, num);
    }

    /// <summary>
    /// Scans a narrow string by character, stepping with CharNextA so trail bytes of double-byte
    /// characters are never compared against ch. Returns a pointer to the first match, or null for
    /// a null string or no match.
    /// </summary>
    internal static unsafe sbyte* FindChar(sbyte* lpsz, sbyte ch)
    {
        sbyte* result = null;
        if (lpsz == null)
        {
            return null;
        }

        sbyte current;
        for (current = *lpsz; current != 0; current = *lpsz)
        {
            if (current == ch)
            {
                result = lpsz;
                break;
            }

            lpsz = CharNextA(lpsz);
        }

        return result;
    }

    /// <summary>
    /// Writes a narrow string value of the given registry type; the size passed counts the
    /// terminator, so "abc" is stored as 4 bytes. A null value returns error 13 without touching
    /// the registry.
    /// </summary>
    internal static unsafe int RegKeySetStringValue(CRegKey* self, sbyte* pszValueName, sbyte* pszValue, uint dwType)
    {
        if (pszValue == null)
        {
            return 13;
        }

        return RegSetValueExA((HKEY__*)(*(int*)self), pszValueName, 0u, dwType, (byte*)pszValue, (uint)(lstrlenA(pszValue) + 1));
    }

    /// <summary>
    /// Same pattern as the 1024-byte buffer with 256 bytes of inline storage at offset 4.
    /// </summary>
    internal static unsafe void TempBuffer256Free(CTempBufferChar256* self)
    {
        free((void*)(*(int*)self));
    }

    internal static unsafe void TempBuffer256Destroy(CTempBufferChar256* self)
    {
        if (!(*(int*)self == (nint)self + 4))
        {
            TempBuffer256Free(self);
        }
    }

    internal static unsafe void TempBuffer256AllocateHeap(CTempBufferChar256* self, uint nBytes)
    {
        sbyte* ptr = (sbyte*)malloc(nBytes);
        if (ptr == null)
        {
            ThrowHResult(-2147024882);
        }

        *(int*)self = (int)ptr;
    }

    /// <summary>
    /// Up to 256 bytes use the inline storage, larger requests go to malloc; release through
    /// TempBuffer256Destroy.
    /// </summary>
    internal static unsafe sbyte* TempBuffer256Allocate(CTempBufferChar256* self, uint nElements)
    {
        uint num = default(uint);
        ulong count = nElements;
        if (count <= uint.MaxValue)
        {
            num = (uint)count;
        }
        else
        {
            ThrowHResult(-2147024362);
        }

        if (num > 256)
        {
            TempBuffer256AllocateHeap(self, num);
        }
        else
        {
            *(int*)self = (int)((nint)self + 4);
        }

        return (sbyte*)(*(int*)self);
    }

    /// <summary>
    /// Writes a double-null-terminated narrow string list as registry type 7. The loop adds each
    /// string's length plus terminator until it reaches the empty string, whose size 1 is added
    /// too: "a\0bc\0\0" gives 2 + 3 + 1 = 6 bytes. A null list returns error 13.
    /// </summary>
    internal static unsafe int RegKeySetMultiStringValue(CRegKey* self, sbyte* pszValueName, sbyte* pszValue)
    {
        if (pszValue == null)
        {
            return 13;
        }

        uint num;
        sbyte* psz = pszValue;
        uint num2 = 0;
        do
        {
            num = (uint)(lstrlenA(psz) + 1);
            psz = (sbyte*)((int)num + (nint)psz);
            num2 = num + num2;
        } while (num != 1);

        return RegSetValueExA((HKEY__*)(*(int*)self), pszValueName, 0u, 7u, (byte*)pszValue, num2);
    }

    /// <summary>
    /// Multiplies in 64 bits and accepts the result only if it fits in an int: adding 2^31 maps the
    /// int range onto 0..2^32-1, so one unsigned comparison tests both ends. 65536 * 65536 = 2^32
    /// fails; -2^31 passes. On overflow the result is left unwritten and the overflow HRESULT
    /// returned.
    /// </summary>
    internal static unsafe int MultiplyInt(int* piResult, int iLeft, int iRight)
    {
        long num = (long)iLeft * (long)iRight;
        if ((ulong)(num + 2147483648L) <= uint.MaxValue)
        {
            *piResult = (int)num;
            return 0;
        }

        return -2147024362;
    }

    /// <summary>
    /// Checks for unsigned wrap before adding: with tLeft = uint.MaxValue - 10 and tRight = 20 only
    /// 10 remains, so it returns the overflow HRESULT and leaves the result unwritten.
    /// </summary>
    internal static unsafe int AddUInt(uint* ptResult, uint tLeft, uint tRight)
    {
        if (uint.MaxValue - tLeft < tRight)
        {
            return -2147024362;
        }

        *ptResult = tLeft + tRight;
        return 0;
    }

    /// <summary>
    /// Allocates nRequestedSize bytes behind an 8-byte node header and pushes the node onto the
    /// singly linked list whose head is the manager's first field, returning the address after the
    /// header. Sizes within 8 of uint.MaxValue throw; a failed malloc returns null and leaves the
    /// list unchanged.
    /// </summary>
    internal static unsafe void* SafeAllocBufferAllocate(_ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager* self, uint nRequestedSize)
    {
        _ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager.CAtlSafeAllocBufferNode* num = null;
        uint num2 = default(uint);
        void* result;
        if (uint.MaxValue - nRequestedSize >= 8)
        {
            num2 = nRequestedSize + 8;
        }
        else
        {
            ThrowHResult(-2147024362);
        }

        num = (_ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager.CAtlSafeAllocBufferNode*)malloc(num2);
        if (num == null)
        {
            result = null;
        }
        else
        {
            *(int*)num = (int)(*(int*)self);
            *(int*)self = (int)num;
            result = (void*)((nint)num + 8);
        }

        return result;
    }

    /// <summary>
    /// Byte variant of the 256-element temporary buffer, with the same inline-versus-heap rule.
    /// </summary>
    internal static unsafe void ByteTempBufferFree(CTempBufferByte256* self)
    {
        free((void*)(*(int*)self));
    }

    internal static unsafe void ByteTempBufferDestroy(CTempBufferByte256* self)
    {
        if (!(*(int*)self == (nint)self + 4))
        {
            ByteTempBufferFree(self);
        }
    }

    internal static unsafe void ByteTempBufferAllocateHeap(CTempBufferByte256* self, uint nBytes)
    {
        byte* ptr = (byte*)malloc(nBytes);
        if (ptr == null)
        {
            ThrowHResult(-2147024882);
        }

        *(int*)self = (int)ptr;
    }

    /// <summary>
    /// Up to 256 bytes use the inline storage at offset 4, larger requests go to malloc; release
    /// through ByteTempBufferDestroy.
    /// </summary>
    internal static unsafe byte* ByteTempBufferAllocate(CTempBufferByte256* self, uint nElements)
    {
        uint num = default(uint);
        ulong count = nElements;
        if (count <= uint.MaxValue)
        {
            num = (uint)count;
        }
        else
        {
            ThrowHResult(-2147024362);
        }

        if (num > 256)
        {
            ByteTempBufferAllocateHeap(self, num);
        }
        else
        {
            *(int*)self = (int)((nint)self + 4);
        }

        return (byte*)(*(int*)self);
    }

    /// <summary>
    /// Converts one hex digit to its value by offsetting from '0': digits give 0-9, 'A'-'F'
    /// (offsets 17-22) and 'a'-'f' (offsets 49-54) give 10-15. 'B' (66) is offset 18 and gives
    /// 66-55 = 11; any non-hex character gives 0.
    /// </summary>
    internal static byte HexCharToByte(sbyte ch)
    {
        switch ((int)ch - 48)
        {
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
                return (byte)(ch - 48);
            default:
                break;
            case 17:
            case 18:
            case 19:
            case 20:
            case 21:
            case 22:
                return (byte)(ch - 55);
            case 49:
            case 50:
            case 51:
            case 52:
            case 53:
            case 54:
                return (byte)(ch - 87);
        }

        return 0;
    }

    /// <summary>
    /// Copies up to _Count bytes of a multibyte string with _mbsnbcpy_s and maps its result codes
    /// the same way as CheckedMemcpy, returning the code for 0 and 80; an unlisted code throws and
    /// would return 0.
    /// </summary>
    internal static unsafe int CheckedMbsnbcpy(sbyte* _Dest, uint _SizeInChars, sbyte* _Source, uint _Count)
    {
        int num = _mbsnbcpy_s((byte*)_Dest, _SizeInChars, (byte*)_Source, _Count);
        switch (num)
        {
            case 0:
            case 80:
                return num;
            case 12:
                AfxThrowMemoryException();
                return num;
            case 22:
            case 34:
                AfxThrowInvalidArgException();
                return num;
            default:
                AfxThrowInvalidArgException();
                return 0;
        }
    }

    /// <summary>
    /// Closes the held key if any and clears it, also clearing the field at offset 4. Returns the
    /// RegCloseKey result, or 0 when no key was open.
    /// </summary>
    internal static unsafe int RegKeyClose(CRegKey* self)
    {
        int result = 0;
        uint hKey = (uint)(*(int*)self);
        if (hKey != 0)
        {
            result = RegCloseKey((HKEY__*)hKey);
            *(int*)self = 0;
        }

        *(int*)((nint)self + 4) = 0;
        return result;
    }

    /// <summary>
    /// Same as RegKeyClose without returning the close result.
    /// </summary>
    internal static unsafe void RegKeyDestroy(CRegKey* self)
    {
        uint hKey = (uint)(*(int*)self);
        if (hKey != 0)
        {
            RegCloseKey((HKEY__*)hKey);
            *(int*)self = 0;
        }

        *(int*)((nint)self + 4) = 0;
    }

    /// <summary>
    /// Turns a Win32 error code into an HRESULT: codes that are 0 or negative as ints pass through,
    /// others keep their low 16 bits under 0x80070000, e.g. 5 becomes 0x80070005.
    /// </summary>
    internal static int HResultFromWin32(uint nError)
    {
        uint result;
        if ((int)nError <= 0)
        {
            result = nError;
        }
        else
        {
            result = nError & 65535u | 2147942400u;
        }

        return (int)result;
    }

    internal static unsafe int ComModuleUpdateRegistryFromResourceS(CComModule* self, sbyte* lpszRes, [MarshalAs(UnmanagedType.I4)] int bRegister, _ATL_REGMAP_ENTRY* pMapEntries)
    {
        return AtlModuleUpdateRegistryFromResourceS((CAtlModule*)self, lpszRes, bRegister, pMapEntries);
    }

    /// <summary>
    /// Compares the GUID, read as four 32-bit words, with one fixed GUID and returns 1 on a match,
    /// otherwise 0.
    /// </summary>
    internal static unsafe int IsEqualIUnknown(_GUID* rguid1)
    {
        if (*(int*)rguid1 == 0 && *(int*)((nint)rguid1 + 4) == 0 && *(int*)((nint)rguid1 + 8) == 192 && *(int*)((nint)rguid1 + 12) == 1174405120)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Compares two GUIDs as four 32-bit words, returning 1 only if all 16 bytes match.
    /// </summary>
    internal static unsafe int InlineIsEqualGUID(_GUID* rguid1, _GUID* rguid2)
    {
        return (*(int*)rguid1 == *(int*)rguid2 && *(int*)((nint)rguid1 + 4) == *(int*)((nint)rguid2 + 4) && *(int*)((nint)rguid1 + 8) == *(int*)((nint)rguid2 + 8) && *(int*)((nint)rguid1 + 12) == *(int*)((nint)rguid2 + 12)) ? 1 : 0;
    }

    /// <summary>
    /// Deletes the critical section unconditionally, unlike the auto-delete variant, which checks
    /// its flag.
    /// </summary>
    internal static unsafe void AutoCriticalSectionTerm(CComAutoCriticalSection* self)
    {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)self);
    }

    /// <summary>
    /// Decides from the two recorded native reason codes whether managed code may run now: it may
    /// when the DllMain reason is unset (uint.MaxValue) or a vcclrit reason is set, and otherwise
    /// only when the DllMain reason is neither 0 nor 1.
    /// </summary>
    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool IsSafeForManagedCode()
    {
        if (__native_dllmain_reason == uint.MaxValue)
        {
            return true;
        }

        if (__native_vcclrit_reason != uint.MaxValue)
        {
            return true;
        }

        return __native_dllmain_reason != 1u && __native_dllmain_reason != 0;
    }

    internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
    {
        throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
    {
        throw new ModuleLoadException(errorMessage, innerException);
    }

    internal static void RegisterModuleUninitializer(EventHandler handler)
    {
        ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// Builds a managed Guid from the native layout: a 32-bit field, two 16-bit fields at offsets 4
    /// and 6, then eight single bytes from offset 8.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe Guid ToManagedGuid(_GUID* guid)
    {
        Guid result = new Guid((uint)(*(int*)guid), *(ushort*)((nint)guid + 4), *(ushort*)((nint)guid + 6), *(byte*)((nint)guid + 8), *(byte*)((nint)guid + 9), *(byte*)((nint)guid + 10), *(byte*)((nint)guid + 11), *(byte*)((nint)guid + 12), *(byte*)((nint)guid + 13), *(byte*)((nint)guid + 14), *(byte*)((nint)guid + 15));
        return result;
    }

    /// <summary>
    /// Does nothing useful and returns 0; the KeepAlive call has no effect on a boxed constant.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe int NoOpCallback(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// True when per-domain work is pending and not yet done, or when per-process work is pending,
    /// not yet done and native start-up has not begun.
    /// </summary>
    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool NeedsInitialization()
    {
        return (HasPerAppDomainWork() && !perAppDomainInitialized) || (HasPerProcessWork() && !perProcessInitialized && __native_startup_state == __enative_startup_state.__uninitialized);
    }

    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool IsDefaultDomainInitialized()
    {
        return defaultDomainInitialized;
    }

    internal static void ResetInitialized()
    {
        initialized = 0;
    }

    internal static void ResetUninitialized()
    {
        uninitialized = 0;
    }

    internal static void ResetIsDefaultDomain()
    {
        isDefaultDomain = false;
    }

    internal static void ResetVtablesProgress()
    {
        vtablesProgress = Progress.State.NotStarted;
    }

    internal static void ResetPerProcessProgress()
    {
        perProcessProgress = Progress.State.NotStarted;
    }

    internal static void ResetPerAppDomainProgress()
    {
        perAppDomainProgress = Progress.State.NotStarted;
    }

    internal static void ResetNativeProgress()
    {
        nativeProgress = Progress.State.NotStarted;
    }

    /// <summary>
    /// Sets the stored failure message before the work, so an exception during default-domain
    /// start-up reports this phase.
    /// </summary>
    [SecurityCritical]
    internal static unsafe void InitializeDefaultAppDomain(LanguageSupport* self)
    {
        GcRootSet((GcRootString*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        InitializeDefaultAppDomainCore();
    }

    /// <summary>
    /// Sets the failure message for this phase, then registers DomainUnload to run when the module
    /// is uninitialized.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void InitializeUninitializer(LanguageSupport* self)
    {
        GcRootSet((GcRootString*)self, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(DomainUnload);
    }

    [SecurityCritical]
    internal static void CallAppExitCallback()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs the exit callbacks, then marks per-domain state as uninitialized; the CRT is torn down
    /// through _cexit and native start-up reset only if crtInitialized was set. Always returns 0.
    /// </summary>
    [SecurityCritical]
    internal static unsafe int ExitCallback(void* cookie)
    {
        _exit_callback();
        perAppDomainInitialized = false;
        if (crtInitialized)
        {
            _cexit();
            __native_startup_state = __enative_startup_state.__uninitialized;
            crtInitialized = false;
        }

        perProcessInitialized = false;
        return 0;
    }

    /// <summary>
    /// Runs once per domain: it needs initialized to be set, and the Interlocked.Exchange on
    /// uninitialized lets only the first caller through. The caller that drops appDomainCount to 0
    /// also runs LastDomainCleanup after the app exit callback.
    /// </summary>
    [PrePrepareMethod]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void DomainUnload(object source, EventArgs arguments)
    {
        if (initialized != 0 && Interlocked.Exchange(ref uninitialized, 1) == 0)
        {
            bool lastDomain = Interlocked.Decrement(ref appDomainCount) == 0;
            CallAppExitCallback();
            if (lastDomain)
            {
                LastDomainCleanup();
            }
        }
    }

    /// <summary>
    /// Undoes the domain count increment from LanguageSupportInitialize after a failed start-up.
    /// Any exception raised during cleanup is rethrown as a nested module load exception that keeps
    /// the original failure as its inner exception.
    /// </summary>
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal static unsafe void Cleanup(LanguageSupport* self, Exception innerException)
    {
        try
        {
            bool lastDomain = Interlocked.Decrement(ref appDomainCount) == 0;
            CallAppExitCallback();
            if (lastDomain)
            {
                LastDomainCleanup();
            }
        }
        catch (Exception ex)
        {
            ThrowNestedModuleLoadException(innerException, ex);
        }
        catch
        {
            ThrowNestedModuleLoadException(innerException, null);
        }
    }

    /// <summary>
    /// The LanguageSupport object's only state is a GcRootString holding the current failure
    /// message.
    /// </summary>
    [SecurityCritical]
    internal static unsafe LanguageSupport* LanguageSupportConstruct(LanguageSupport* self)
    {
        GcRootInit((GcRootString*)self);
        return self;
    }

    [SecurityCritical]
    internal static unsafe void LanguageSupportDestroy(LanguageSupport* self)
    {
        GcRootFree((GcRootString*)self);
    }

    /// <summary>
    /// Runs module start-up: sets a default failure message, counts this domain, then calls
    /// LanguageSupportInitializeCore. Any failure runs Cleanup, but only if the count was
    /// incremented, and is rethrown as a ModuleLoadException carrying the message set by the phase
    /// that failed.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void LanguageSupportInitialize(LanguageSupport* self)
    {
        bool flag = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            GcRootSet((GcRootString*)self, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            // The increment and the flag live in a finally block of a constrained region, so they
            // run without interruption and the flag always matches whether the count was raised.
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref appDomainCount);
                flag = true;
            }

            LanguageSupportInitializeCore(self);
        }
        catch (Exception ex)
        {
            if (flag)
            {
                Cleanup(self, ex);
            }

            ThrowModuleLoadException(GcRootGet((GcRootString*)self), ex);
        }
        catch
        {
            if (flag)
            {
                Cleanup(self, null);
            }

            ThrowModuleLoadException(GcRootGet((GcRootString*)self), null);
        }
    }

    /// <summary>
    /// Allocates a normal GCHandle with no target and stores its value in the first 32-bit field;
    /// GcRootSet and GcRootGet need this to have run first.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe GcRootString* GcRootInit(GcRootString* self)
    {
        System.IntPtr intPtr = (nint)GCHandle.Alloc(null);
        *(int*)self = (int)intPtr.ToPointer();
        return self;
    }

    /// <summary>
    /// Frees the handle and zeroes the field, so the string it held can be collected.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void GcRootFree(GcRootString* self)
    {
        System.IntPtr intPtr = new System.IntPtr(*(int*)self);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(int*)self = 0;
    }

    /// <summary>
    /// Replaces the handle's target with the given string, keeping that string alive for as long as
    /// the handle exists.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe GcRootString* GcRootSet(GcRootString* self, string value)
    {
        System.IntPtr intPtr = new System.IntPtr(*(int*)self);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Target = value;
        return self;
    }

    [SecuritySafeCritical]
    internal static unsafe string GcRootGet(GcRootString* self)
    {
        System.IntPtr intPtr = new System.IntPtr(*(int*)self);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (string)gCHandle.Target;
    }

    /// <summary>
    /// Returns the lock handle as a boxed GCHandle, or null when no lock handle is held.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe ValueType GetLockHandle()
    {
        if (lockHandle != null)
        {
            System.IntPtr intPtr = new System.IntPtr(lockHandle);
            return (ValueType)GCHandle.FromIntPtr(intPtr);
        }

        return null;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void SetLockObject(object value)
    {
        lockHandle = null;
        AllocLockHandle(value);
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool IsLockAvailable()
    {
        return GetLockObject() != null;
    }

    /// <summary>
    /// Creates a fresh lock object when none is available and restarts the count at 0 before
    /// counting this reference, so the first caller ends with a count of 1.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void AddLockRef()
    {
        if (!IsLockAvailable())
        {
            SetLockObject(new object());
            lockRefCount = 0;
        }

        lockRefCount = lockRefCount + 1;
    }

    /// <summary>
    /// The caller that drops the count to 0 destroys the lock; the lock object is then unavailable
    /// until AddLockRef creates a new one.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void RemoveLockRef()
    {
        lockRefCount = lockRefCount - 1;
        if (lockRefCount == 0)
        {
            DestroyLock();
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void EnterLock()
    {
        Monitor.Enter(GetLockObject());
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ExitLock()
    {
        Monitor.Exit(GetLockObject());
    }

    /// <summary>
    /// Enters the monitor only when a lock object exists and reports whether it did, so callers can
    /// skip work when there is no lock.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool TryEnterLock()
    {
        bool result = false;
        if (IsLockAvailable())
        {
            EnterLock();
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Exits the monitor only when a lock object exists; callers pair it with a successful
    /// TryEnterLock.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool TryExitLock()
    {
        bool result = false;
        if (IsLockAvailable())
        {
            ExitLock();
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Adds a lock reference and reports whether a lock object now exists; each success is balanced
    /// by ReleaseLock.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool InitializeLock()
    {
        AddLockRef();
        return IsLockAvailable();
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ReleaseLock()
    {
        RemoveLockRef();
    }

    /// <summary>
    /// Appends func to an exit list under the module lock, growing the list when full, and returns
    /// 0 on success or -1 for a null func, no lock, or an allocation failure. The list's begin and
    /// end are held encoded, and its capacity is counted in 4-byte entries.
    /// </summary>
    [SecurityCritical]
    internal static unsafe int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e)
    {
        delegate*<void>* end = null;
        delegate*<void>* begin = null;
        delegate*<void> result = null;
        if (func == null)
        {
            return -1;
        }

        if (TryEnterLock())
        {
            try
            {
                try
                {
                    begin = (delegate*<void>*)DecodePointer((void*)(*(int*)__ponexitbegin_e));
                    end = (delegate*<void>*)DecodePointer((void*)(*(int*)__ponexitend_e));
                    int byteCount = (int)((nint)end - (nint)begin);
                    // The list is full when its entry count reaches capacity. Growth adds
                    // min(bytes, 2048) bytes and min(capacity, 512) entries: capacity 32 grows to
                    // 64 (256 bytes), capacity 1000 grows from 4000 to 6048 bytes and 1512
                    // entries.
                    if ((uint)(*(int*)__pexit_list_size - 1) < ((uint)byteCount >> 2))
                    {
                        try
                        {
                            uint bytes = (uint)(*(int*)__pexit_list_size * 4);
                            uint increment = (bytes < 2048u) ? bytes : 2048u;
                            System.IntPtr newBlock = Marshal.ReAllocHGlobal(new System.IntPtr((void*)begin), new System.IntPtr((int)(bytes + increment)));
                            end = (delegate*<void>*)((nint)newBlock.ToPointer() + byteCount);
                            begin = (delegate*<void>*)newBlock.ToPointer();
                            uint size = (uint)(*(int*)__pexit_list_size);
                            uint growth = (512u < size) ? 512u : size;
                            *(int*)__pexit_list_size = (int)(size + growth);
                        }
                        catch (OutOfMemoryException)
                        {
                            System.IntPtr newBlock = Marshal.ReAllocHGlobal(new System.IntPtr((void*)begin), new System.IntPtr(*(int*)__pexit_list_size * 4 + 16));
                            end = (delegate*<void>*)((nint)newBlock.ToPointer() - (nint)begin + (nint)end);
                            begin = (delegate*<void>*)newBlock.ToPointer();
                            *(int*)__pexit_list_size = *(int*)__pexit_list_size + 4;
                        }
                    }

                    *(int*)end = (int)func;
                    end = (delegate*<void>*)((nint)end + 4);
                    result = func;
                    *(int*)__ponexitbegin_e = (int)EncodePointer((void*)begin);
                    *(int*)__ponexitend_e = (int)EncodePointer((void*)end);
                }
                catch (OutOfMemoryException)
                {
                }
            }
            finally
            {
                TryExitLock();
            }

            if (result != null)
            {
                return 0;
            }
        }

        return -1;
    }

    /// <summary>
    /// Sets up the module-wide exit list with 128 bytes, i.e. 32 entries, after taking a lock
    /// reference; begin and end both start at the same encoded pointer. Returns 0 when no lock
    /// could be obtained.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_m()
    {
        int result = 0;
        if (InitializeLock())
        {
            System.IntPtr intPtr = Marshal.AllocHGlobal(128);
            __onexitbegin_m = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
            __onexitend_m = __onexitbegin_m;
            __exit_list_size = 32u;
            result = 1;
        }

        return result;
    }

    /// <summary>
    /// Per-domain counterpart of _initatexit_m with the same 32-entry start, but it returns 1 even
    /// when the lock could not be obtained and the list was not set up.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_app_domain()
    {
        if (InitializeLock())
        {
            System.IntPtr intPtr = Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }

        return 1;
    }

    [DebuggerStepThrough]
    internal static System.ModuleHandle GetThisModuleHandle()
    {
        return typeof(ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Treats the pointer value as a metadata method token of this module and resolves it to the
    /// method's callable native entry point.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
    {
        System.IntPtr functionPointer = GetThisModuleHandle().ResolveMethodHandle((int)methodToken).GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
