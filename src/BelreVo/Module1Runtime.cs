/*
 * Holds the module's runtime state and its native helpers: startup, app-domain and exit-list
 * statics kept at fixed addresses, imports of native routines, and unsafe helpers that work on
 * native objects through raw byte offsets. The status setters share one pattern: enter the
 * critical section at offset 4, write the result word at 36 and the payload, set the event whose
 * handle is at 32, leave, and return the result word. Every Release wrapper funnels into one
 * decrement of the count at offset 4. The lock helpers keep a managed object reachable through a
 * GCHandle stored as a raw pointer, and WaitWithMessageLoop waits on an event handle while still
 * dispatching window messages.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using ATL;
using CrtImplementationDetails;

// The members of Module1 that the module uses and Module1.cs does not hold.
internal partial class Module1
{
    /// <summary>
    /// FixedAddressValueType keeps each of these statics at one address for the life of the domain,
    /// so their addresses stay valid once handed out.
    /// </summary>
    [FixedAddressValueType] internal static int appDomainCount;
    [FixedAddressValueType] internal static uint __native_dllmain_reason;
    [FixedAddressValueType] internal static uint __native_vcclrit_reason;
    [FixedAddressValueType] internal static __enative_startup_state __native_startup_state;
    [FixedAddressValueType] internal static bool perProcessInitialized;
    [FixedAddressValueType] internal static bool perAppDomainInitialized;
    [FixedAddressValueType] internal static bool crtInitialized;
    [FixedAddressValueType] internal static bool defaultDomainInitialized;
    /// <summary>
    /// The exit list's begin and end pointers and its size are passed by address to _atexit_helper
    /// through _atexit_m, so they must stay at fixed addresses.
    /// </summary>
    [FixedAddressValueType] internal static unsafe delegate*<void>* __onexitbegin_m;
    [FixedAddressValueType] internal static unsafe delegate*<void>* __onexitend_m;
    [FixedAddressValueType] internal static uint __exit_list_size;

    /// <summary>
    /// The status setters below use this to copy a wide string into a CStringA field inside the
    /// native object.
    /// </summary>
    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.ThisCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe CStringA* StringAssign(CStringA* p0, char* p1);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void LastDomainCleanup();

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal static extern bool HasPerProcessWork();

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal static extern bool HasPerAppDomainWork();

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.ThisCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void LanguageSupportInitializeCore(LanguageSupport* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void InitializeDefaultAppDomainCore();

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void _app_exit_callback();

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void _exit_callback();

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void StaticCleanupA();

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.Cdecl, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void StaticCleanupB();

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.ThisCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void AtlModuleTerm(CAtlModule* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.ThisCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int AtlModuleUpdateRegistryFromResourceS(CAtlModule* p0, uint p1, [MarshalAs(UnmanagedType.I4)] int p2, _ATL_REGMAP_ENTRY* p3);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.ThisCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int AtlModuleUpdateRegistryFromResourceS(CAtlModule* p0, sbyte* p1, [MarshalAs(UnmanagedType.I4)] int p2, _ATL_REGMAP_ENTRY* p3);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.ThisCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int ExpansionVectorClear(CExpansionVector* p0);

    [DllImport("BelreVo.iobj", CallingConvention=CallingConvention.ThisCall, SetLastError=true), SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int ParseBufferAddString(CRegParser.CParseBuffer* p0, sbyte* p1, int p2);

    /// <summary>
    /// Records success. The status word at 36 is set to 0 and the info pointer is stored at 44
    /// while the critical section at 4 is held. The event at 32 is set before the lock is released,
    /// so a waiter that then takes the lock sees both fields written.
    /// </summary>
    internal static unsafe int AsyncStatusSetStatus(CASyncStatus* self, SStatusInfo* pStatusInfo)
    {
        CASyncStatus* section = (CASyncStatus*)((nint)self + 4);
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)section);
        *(int*)((nint)self + 36) = 0;
        *(int*)((nint)self + 44) = (int)pStatusInfo;
        SetEvent((void*)(*(int*)((nint)self + 32)));
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)section);
        return *(int*)((nint)self + 36);
    }

    /// <summary>
    /// Records a failure. It stores hrError at 36 and copies the message into the CStringA at 40
    /// under the same lock, then signals the event, so the call returns hrError.
    /// </summary>
    internal static unsafe int AsyncStatusSetError(CASyncStatus* self, int hrError, char* pwszErrorMessage)
    {
        CASyncStatus* section = (CASyncStatus*)((nint)self + 4);
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)section);
        *(int*)((nint)self + 36) = hrError;
        StringAssign((CStringA*)((nint)self + 40), pwszErrorMessage);
        SetEvent((void*)(*(int*)((nint)self + 32)));
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)section);
        return *(int*)((nint)self + 36);
    }

    /// <summary>
    /// Copies the stored message at offset 40 into the caller's string and returns the status word
    /// at 36, which is 0 after a successful set or the HRESULT after an error.
    /// </summary>
    internal static unsafe int AsyncStatusGetStatus(CASyncStatus* self, CStringA* strErrorMessage)
    {
        StringAssign(strErrorMessage, (CStringA*)((nint)self + 40));
        return *(int*)((nint)self + 36);
    }

    /// <summary>
    /// Uses a larger layout on the same lock and event: device pointer at 48, icon file name at 56,
    /// device type at 60, icon index at 64 and device id at 68. Every field is written before
    /// SetEvent, so a waiter never sees a partly filled result.
    /// </summary>
    internal static unsafe int ConnectStatusSetComplete(CConnectStatus* self, IConnectedRemoteDevice* pConnectedDevice, int lIconIndex, int lDeviceId, char* pwszIconFileName, char* pwszDeviceType)
    {
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 4));
        *(int*)((nint)self + 36) = 0;
        *(int*)((nint)self + 48) = (int)pConnectedDevice;
        StringAssign((CStringA*)((nint)self + 56), pwszIconFileName);
        StringAssign((CStringA*)((nint)self + 60), pwszDeviceType);
        *(int*)((nint)self + 64) = lIconIndex;
        *(int*)((nint)self + 68) = lDeviceId;
        SetEvent((void*)(*(int*)((nint)self + 32)));
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 4));
        return *(int*)((nint)self + 36);
    }

    /// <summary>
    /// Decrements the reference count at offset 4 and returns the new count. For example, a count
    /// of 1 becomes 0, the object is deleted and 0 is returned.
    /// </summary>
    internal static unsafe uint ReleaseAsyncCompleteObject(CAsyncCompleteObject* self)
    {
        *(int*)((nint)self + 4) = *(int*)((nint)self + 4) - 1;
        // The count is read into a local before the delete so that the return value never touches
        // freed memory.
        uint num = (uint)(*(int*)((nint)self + 4));
        if (num == 0)
        {
            delete(self);
        }

        return num;
    }

    internal static unsafe uint ReleaseAsyncConnectCompleteObject(CAsyncConnectCompleteObject* self)
    {
        // Each typed wrapper relies on its type keeping the reference count at offset 4, as in
        // CAsyncCompleteObject.
        return ReleaseAsyncCompleteObject((CAsyncCompleteObject*)self);
    }

    internal static unsafe uint ReleaseAsyncDownloadCompleteObject(CAsyncDownloadCompleteObject* self)
    {
        return ReleaseAsyncCompleteObject((CAsyncCompleteObject*)self);
    }

    internal static unsafe uint ReleaseAsyncConvertCompleteObject(CAsyncConvertCompleteObject* self)
    {
        return ReleaseAsyncCompleteObject((CAsyncCompleteObject*)self);
    }

    internal static unsafe uint ReleaseAsyncListDirCompleteObject(CAsyncListDirCompleteObject* self)
    {
        return ReleaseAsyncCompleteObject((CAsyncCompleteObject*)self);
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static object GetLockObject()
    {
        // Returns null when no lock handle exists; otherwise it returns the object that the
        // GCHandle keeps alive.
        object result = null;
        ValueType handle = GetLockHandle();
        if (handle != null)
        {
            result = ((GCHandle)handle).Target;
        }

        return result;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void AllocLockHandle(object value)
    {
        // The handle is stored as a raw pointer and keeps the object alive until DestroyLock frees
        // it.
        lockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void DestroyLock()
    {
        // Nulling the pointer after Free makes a second DestroyLock do nothing, where a repeated
        // Free would be invalid.
        if (lockHandle != null)
        {
            GCHandle.FromIntPtr(new System.IntPtr(lockHandle)).Free();
            lockHandle = null;
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe int _atexit_m(delegate*<void> func)
    {
        // C# needs fixed to take the addresses of these statics, and the helper receives all three
        // so it can work on the list's size and bounds together.
        fixed (uint* size = &__exit_list_size)
        fixed (delegate*<void>** end = &__onexitend_m)
        fixed (delegate*<void>** begin = &__onexitbegin_m)
        {
            return _atexit_helper(func, size, end, begin);
        }
    }

    /// <summary>
    /// Returns 1 once the event is signalled and 0 on any other wait outcome, dispatching window
    /// messages in between so the calling thread's windows stay responsive.
    /// </summary>
    internal static unsafe int WaitWithMessageLoop(void* hEvent)
    {
        tagMSG msg;
        while (true)
        {
            // The wait has no timeout. A result of 0 means the event is signalled, and 1, one past
            // the single handle, means input is waiting in the queue.
            uint result = MsgWaitForMultipleObjectsEx(1u, &hEvent, uint.MaxValue, 1279u, 4u);
            if (result == 0)
            {
                return 1;
            }

            if (result != 1)
            {
                return 0;
            }

            // The peek leaves the message queued, so the matching GetMessage removes the same
            // message.
            while (PeekMessageA(&msg, null, 0u, 0u, 0u) != 0)
            {
                // The first field of MSG is the window handle, and its Unicode flag chooses the W
                // or A functions so the text is not mistranslated.
                int unicode = IsWindowUnicode((HWND__*)(*(int*)(&msg)));
                int got = (unicode != 0) ? GetMessageW(&msg, null, 0u, 0u) : GetMessageA(&msg, null, 0u, 0u);
                // GetMessage gives 0 for WM_QUIT and -1 on error, so only a positive result is
                // translated and dispatched.
                if (got > 0)
                {
                    TranslateMessage(&msg);
                    if (unicode != 0)
                    {
                        DispatchMessageW(&msg);
                    }
                    else
                    {
                        DispatchMessageA(&msg);
                    }
                }

                // The event is checked after each message, so the wait ends as soon as it is
                // signalled rather than after the whole queue is drained.
                if (WaitForSingleObject(hEvent, 0u) == 0)
                {
                    return 1;
                }
            }
        }
    }
}
