/*
 * Declares the native entry points this wrapper calls, from the C runtime, KERNEL32, USER32, MFC
 * and the dd2rasterDll converter, and pairs them with static helpers that work on native ATL and
 * converter structures through raw pointers and fixed byte offsets. Most helpers keep a pointer as
 * a 32-bit int in the first field of the structure they manage, so the buffer, string and list
 * routines rely on that layout. Four cdecl delegates, held in static fields, relay converter
 * events to the object in DD2raster.pCallback and do nothing while it is null. Allocation failures
 * in several helpers are turned into MFC exceptions through AtlThrow.
 */
using System.Runtime.InteropServices;
using System.Security;

[SuppressUnmanagedCodeSecurity]
internal partial class Module
{
    /// <summary>
    /// HRESULT for out-of-memory; AtlThrow compares against it to pick the MFC memory exception,
    /// and the allocation helpers pass it when malloc returns null.
    /// </summary>
    private const int E_OUTOFMEMORY = unchecked((int)0x8007000E);

    //void* malloc (size_t);
    [DllImport("MSVCR70",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static unsafe extern void *malloc(uint p0);

    //void free (void*);
    [DllImport("MSVCR70",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static unsafe extern void free(void *p0);

    //int _resetstkoflw ();
    [DllImport("MSVCR70",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static extern int _resetstkoflw();

    //long InterlockedExchange (long*, long);
    [DllImport("KERNEL32",  ExactSpelling=true, CallingConvention=CallingConvention.Winapi)]
    public static unsafe extern int InterlockedExchange(int *p0, int p1);

    //uint GetACP ();
    [DllImport("KERNEL32",  ExactSpelling=true, CallingConvention=CallingConvention.Winapi)]
    public static extern uint GetACP();

    //int GetLocaleInfoA (uint, uint, char*, int);
    [DllImport("KERNEL32",  ExactSpelling=true, CallingConvention=CallingConvention.Winapi)]
    public static unsafe extern int GetLocaleInfoA(uint p0, uint p1, sbyte *p2, int p3);

    //uint GetThreadLocale ();
    [DllImport("KERNEL32",  ExactSpelling=true, CallingConvention=CallingConvention.Winapi)]
    public static extern uint GetThreadLocale();

    //int GetVersionExA (_OSVERSIONINFOA*);
    [DllImport("KERNEL32",  CharSet=CharSet.Ansi, ExactSpelling=true, CallingConvention=CallingConvention.Winapi)]
    public static unsafe extern int GetVersionExA(_OSVERSIONINFOA *p0);

    //int MultiByteToWideChar (uint, uint, const char*, int, ushort*, int);
    [DllImport("KERNEL32",  ExactSpelling=true, CallingConvention=CallingConvention.Winapi)]
    public static unsafe extern int MultiByteToWideChar(uint p0, uint p1, sbyte *p2, int p3, ushort *p4, int p5);

    //int WideCharToMultiByte (uint, uint, const ushort*, int, char*, int, const char*, int*);
    [DllImport("KERNEL32",  ExactSpelling=true, CallingConvention=CallingConvention.Winapi)]
    public static unsafe extern int WideCharToMultiByte(uint p0, uint p1, ushort *p2, int p3, sbyte *p4, int p5, sbyte *p6, int *p7);

    //void AfxThrowOleException (int);
    [DllImport("MFC70", ExactSpelling = true, CallingConvention = CallingConvention.Winapi)]
    public static extern void AfxThrowOleException(int p0);

    //void AfxThrowMemoryException ();
    [DllImport("MFC70", ExactSpelling = true, CallingConvention = CallingConvention.Winapi)]
    public static extern void AfxThrowMemoryException();

    //uint GetLastError ();
    [DllImport("KERNEL32",  ExactSpelling=true, CallingConvention=CallingConvention.Winapi)]
    public static extern uint GetLastError();

    //long InterlockedIncrement (long*);
    [DllImport("KERNEL32",  ExactSpelling=true, CallingConvention=CallingConvention.Winapi)]
    public static unsafe extern int InterlockedIncrement(int *p0);

    //long InterlockedDecrement (long*);
    [DllImport("KERNEL32",  ExactSpelling=true, CallingConvention=CallingConvention.Winapi)]
    public static unsafe extern int InterlockedDecrement(int *p0);

    //uint GetVersion ();
    [DllImport("KERNEL32",  ExactSpelling=true, CallingConvention=CallingConvention.Winapi)]
    public static extern uint GetVersion();

    //int lstrcmpiA (const char*, const char*);
    [DllImport("KERNEL32",  ExactSpelling=true, CallingConvention=CallingConvention.Winapi)]
    public static unsafe extern int lstrcmpiA(sbyte *p0, sbyte *p1);

    //int lstrlenW (const ushort*);
    [DllImport("KERNEL32",  ExactSpelling=true, CallingConvention=CallingConvention.Winapi)]
    public static unsafe extern int lstrlenW(ushort *p0);

    //ushort* wcscpy (ushort*, const ushort*);
    [DllImport("MSVCR70",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static unsafe extern ushort *wcscpy(ushort *p0, ushort *p1);

    //int lstrlenA (const char*);
    [DllImport("KERNEL32",  ExactSpelling=true, CallingConvention=CallingConvention.Winapi)]
    public static unsafe extern int lstrlenA(sbyte *p0);

    //char* CharLowerA (char*);
    [DllImport("USER32",  ExactSpelling=true, CallingConvention=CallingConvention.Winapi)]
    public static unsafe extern sbyte *CharLowerA(sbyte *p0);

    //char* CharUpperA (char*);
    [DllImport("USER32",  ExactSpelling=true, CallingConvention=CallingConvention.Winapi)]
    public static unsafe extern sbyte *CharUpperA(sbyte *p0);

    //int dd2rasterInit (const char*, int);
    [DllImport("dd2rasterDll",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static unsafe extern int dd2rasterInit(sbyte *p0, int p1);

    //int dd2rasterSetPassword (const char*);
    [DllImport("dd2rasterDll",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static unsafe extern int dd2rasterSetPassword(sbyte *p0);

    //int dd2rasterTerminate ();
    [DllImport("dd2rasterDll",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static extern int dd2rasterTerminate();

    //int dd2rasterIsAbort ();
    [DllImport("dd2rasterDll",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static extern int dd2rasterIsAbort();

    //int dd2rasterOpen (const char*);
    [DllImport("dd2rasterDll",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static unsafe extern int dd2rasterOpen(sbyte *p0);

    //int dd2rasterSetXrefPath (const char*);
    [DllImport("dd2rasterDll",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static unsafe extern int dd2rasterSetXrefPath(sbyte *p0);

    //int dd2rasterSetDefaultFont (const char*);
    [DllImport("dd2rasterDll",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static unsafe extern int dd2rasterSetDefaultFont(sbyte *p0);

    //int dd2rasterSetFontsPath (const char*);
    [DllImport("dd2rasterDll",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static unsafe extern int dd2rasterSetFontsPath(sbyte *p0);

    //int dd2rasterClose ();
    [DllImport("dd2rasterDll",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static extern int dd2rasterClose();

    //int dd2rasterGetLayoutCount ();
    [DllImport("dd2rasterDll",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static extern int dd2rasterGetLayoutCount();

    //int dd2rasterSetCallbacks (void (*)(short), void (*)(int), void (*)(int, const char*, const char*, const char*), int (*)());
    [DllImport("dd2rasterDll",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static extern int dd2rasterSetCallbacks(ProgressCallback p0, PhaseCallback p1, ErrorCallback p2, AbortCallback p3);

    //int dd2rasterGetLayoutInfo (DD2RASTER_LAYOUT_INFO*, int, int);
    [DllImport("dd2rasterDll",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static unsafe extern int dd2rasterGetLayoutInfo(DD2RASTER_LAYOUT_INFO *p0, int p1, int p2);

    //int dd2rasterApplyPreconversion (DD2RASTER_PRECONVERSION_PARAMS*);
    [DllImport("dd2rasterDll",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static unsafe extern int dd2rasterApplyPreconversion(DD2RASTER_PRECONVERSION_PARAMS *p0);

    //int MessageBoxA (HWND, const char*, const char*, uint);
    [DllImport("USER32",  ExactSpelling=true, CallingConvention=CallingConvention.Winapi)]
    public static unsafe extern int MessageBoxA(HWND__ *p0, sbyte *p1, sbyte *p2, uint p3);

    //void dd2rasterSet2004Passwords (char**, int);
    [DllImport("dd2rasterDll",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static unsafe extern void dd2rasterSet2004Passwords(sbyte **p0, int p1);

    //size_t strlen (const char*);
    [DllImport("MSVCR70",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static unsafe extern uint strlen(sbyte *p0);

    //int dd2rasterSetDefaultParams (DD2RASTER_PARAMS*);
    [DllImport("dd2rasterDll",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static unsafe extern int dd2rasterSetDefaultParams(DD2RASTER_PARAMS *p0);

    //IAtlStringMgr* AfxGetStringManager ();
    [DllImport("MFC70", ExactSpelling = true, CallingConvention = CallingConvention.Winapi)]
    public static unsafe extern ATL.IAtlStringMgr *AfxGetStringManager();

    //int dd2rasterSetRecalculateTextWidth (int);
    [DllImport("dd2rasterDll",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static extern int dd2rasterSetRecalculateTextWidth(int p0);

    //int dd2rasterSetImageInfo (DD2RASTER_IMAGE_INFO*);
    [DllImport("dd2rasterDll",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static unsafe extern int dd2rasterSetImageInfo(DD2RASTER_IMAGE_INFO *p0);

    //int dd2rasterSetDefaultImageInfo (DD2RASTER_IMAGE_INFO*);
    [DllImport("dd2rasterDll",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static unsafe extern int dd2rasterSetDefaultImageInfo(DD2RASTER_IMAGE_INFO *p0);

    //int dd2rasterSetStamp (DD2RASTER_STAMP*);
    [DllImport("dd2rasterDll",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static unsafe extern int dd2rasterSetStamp(DD2RASTER_STAMP *p0);

    //int dd2rasterSetDefaultStamp (DD2RASTER_STAMP*);
    [DllImport("dd2rasterDll",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static unsafe extern int dd2rasterSetDefaultStamp(DD2RASTER_STAMP *p0);

    //int CompareStringA (uint, uint, const char*, int, const char*, int);
    [DllImport("KERNEL32",  ExactSpelling=true, CallingConvention=CallingConvention.Winapi)]
    public static unsafe extern int CompareStringA(uint p0, uint p1, sbyte *p2, int p3, sbyte *p4, int p5);

    //int dd2rasterConvert (const char*, const char*, DD2RASTER_PARAMS*);
    [DllImport("dd2rasterDll",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static unsafe extern int dd2rasterConvert(sbyte *p0, sbyte *p1, DD2RASTER_PARAMS *p2);

    //int dd2rasterConvertLayout (const char*, DD2RASTER_PARAMS*, int, int);
    [DllImport("dd2rasterDll",  ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
    public static unsafe extern int dd2rasterConvertLayout(sbyte *p0, DD2RASTER_PARAMS *p1, int p2, int p3);

    //uint GetEnvironmentVariableA (const char*, char*, uint);
    [DllImport("KERNEL32",  ExactSpelling=true, CallingConvention=CallingConvention.Winapi)]
    public static unsafe extern uint GetEnvironmentVariableA(sbyte *p0, sbyte *p1, uint p2);

    //int GetStringTypeExA (uint, uint, const char*, int, ushort*);
    [DllImport("KERNEL32",  ExactSpelling=true, CallingConvention=CallingConvention.Winapi)]
    public static unsafe extern int GetStringTypeExA(uint p0, uint p1, sbyte *p2, int p3, ushort *p4);

    /// <summary>
    /// Thin wrapper over the C runtime malloc: it returns null on failure rather than throwing,
    /// unlike AllocateTempBufferHeap, and the block must go back through FreeMemory or free.
    /// </summary>
    public static unsafe void *AllocateMemory(uint nBytes)
    {
        return malloc(nBytes);
    }

    /// <summary>
    /// Releases a block obtained from AllocateMemory or malloc from the same C runtime.
    /// </summary>
    public static unsafe void FreeMemory(void *p)
    {
        free(p);
    }

    /// <summary>
    /// Exchanges the pointer slot atomically by reinterpreting both the slot and the new pointer as
    /// ints for InterlockedExchange; the result is the slot's previous contents.
    /// </summary>
    public static unsafe void *InterlockedExchangePointer(void **pp, void *pNew)
    {
        return (void *)InterlockedExchange((int *)pp, (int)pNew);
    }

    /// <summary>
    /// Returns the constant 3 without consulting GetACP or the thread locale, so callers get the
    /// same value on every system.
    /// </summary>
    public static uint GetConversionACP()
    {
        return 3u;
    }

    /// <summary>
    /// Maps an HRESULT to an MFC exception: E_OUTOFMEMORY is first raised through
    /// AfxThrowMemoryException, and any other code goes straight to AfxThrowOleException with that
    /// code.
    /// </summary>
    public static void AtlThrow(int hr)
    {
        if (hr == E_OUTOFMEMORY)
        {
            AfxThrowMemoryException();
        }
        AfxThrowOleException(hr);
    }

    /// <summary>
    /// Turns the calling thread's last Win32 error into an HRESULT and throws it through AtlThrow;
    /// it must be called right after the failing API, before another call can overwrite the last
    /// error.
    /// </summary>
    public static void AtlThrowLastWin32()
    {
        uint error = GetLastError();
        uint hr;
        // Zero, or a value that is negative as an int because its top bit is set, is passed
        // through unchanged.
        if ((int)error <= 0)
        {
            hr = error;
        }
        else
        {
            // Positive codes keep their low 16 bits under the Win32 HRESULT prefix: error 5
            // becomes 0x80070005, and 0x12345 becomes 0x80072345.
            hr = (error & 0xFFFFu) | 0x80070000u;
        }
        AtlThrow((int)hr);
    }

    /// <summary>
    /// Character data starts 16 bytes past the CStringData pointer; AttachStringData,
    /// GetStringData, CopyString and CopySimpleString all use the same 16-byte offset.
    /// </summary>
    public static unsafe void *StringDataGetData(ATL.CStringData *pData)
    {
        return (void *)((byte *)pData + 16);
    }

    /// <summary>
    /// Atomically increments the int 12 bytes into the CStringData block, the same int
    /// StringDataIsLocked tests.
    /// </summary>
    public static unsafe void StringDataAddRef(ATL.CStringData *pData)
    {
        InterlockedIncrement((int *)((byte *)pData + 12));
    }

    /// <summary>
    /// Reads the int at offset 12 with a plain read, not an interlocked one, and treats any
    /// negative value as locked; MarshalAs U1 makes the return a one-byte bool for native callers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool StringDataIsLocked(ATL.CStringData *pData)
    {
        return *(int *)((byte *)pData + 12) < 0;
    }

    /// <summary>
    /// Chooses between two routines and stores the choice into the thunk slot with
    /// InterlockedExchange, so a concurrent reader sees either the old pointer or the new one,
    /// never a partial value.
    /// </summary>
    public static unsafe void ApplyThunk(void **ppThunk, void *pfnWin9x, void *pfnNT)
    {
        // The lowest bit of thunkInitFlags records that the platform test has run; later calls
        // reuse the cached isWin9xPlatform instead of calling GetVersion again.
        if ((thunkInitFlags & 1u) == 0u)
        {
            thunkInitFlags = thunkInitFlags | 1u;
            // Tests the top bit of GetVersion's result; when it is set, pfnWin9x is chosen,
            // otherwise pfnNT.
            isWin9xPlatform = (GetVersion() >> 31 & 1u) != 0u;
        }
        void *pfn;
        if (isWin9xPlatform)
        {
            pfn = pfnWin9x;
        }
        else
        {
            pfn = pfnNT;
        }
        InterlockedExchange((int *)ppThunk, (int)pfn);
    }

    /// <summary>
    /// Copies all 8 bytes of the span as a single long and returns target, as an assignment
    /// operator does.
    /// </summary>
    public static unsafe ATL.CFileTimeSpan *AssignFileTimeSpan(ATL.CFileTimeSpan *target, ATL.CFileTimeSpan *span)
    {
        *(long *)target = *(long *)span;
        return target;
    }

    public static unsafe CDumpContext *CopyDumpContext(CDumpContext *target, CDumpContext *dcSrc)
    {
        return target;
    }

    /// <summary>
    /// Zeros the bytes at offsets 0, 1 and 2 of the native color in place and returns the same
    /// pointer.
    /// </summary>
    public static unsafe DD2RASTER_COLOR *InitRasterColor(DD2RASTER_COLOR *color)
    {
        *((sbyte *)color + 2) = 0;
        *((sbyte *)color + 1) = 0;
        *(sbyte *)color = 0;
        return color;
    }

    public static unsafe IConversion *CopyConversion(IConversion *target, IConversion *source)
    {
        return target;
    }

    /// <summary>
    /// Only the three bytes at offset 84, named bgcolor here, are zeroed; every other field of the
    /// native parameters is left as it was found.
    /// </summary>
    public static unsafe DD2RASTER_PARAMS *InitRasterParams(DD2RASTER_PARAMS *parameters)
    {
        sbyte *bgcolor = (sbyte *)parameters + 84;
        *(bgcolor + 2) = 0;
        *(bgcolor + 1) = 0;
        *bgcolor = 0;
        return parameters;
    }

    /// <summary>
    /// These four cdecl delegates match the function pointers dd2rasterSetCallbacks takes, in its
    /// parameter order: progress, phase, error and abort.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ProgressCallback(short progress);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void PhaseCallback(int phase);

    /// <summary>
    /// The three strings arrive as native single-byte pointers, and myErrorCallback copies them
    /// into managed strings before forwarding them.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void ErrorCallback(int id, sbyte *str, sbyte *str1, sbyte *str2);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int AbortCallback();

    /// <summary>
    /// The converter calls these for as long as the process runs, so static fields keep them from
    /// the garbage collector.
    /// </summary>
    public static readonly ProgressCallback progressCallback = myProgressCallback;
    public static readonly PhaseCallback phaseCallback = myPhaseCallback;
    public static readonly unsafe ErrorCallback errorCallback = myErrorCallback;
    public static readonly AbortCallback abortCallback = myAbortCallback;

    /// <summary>
    /// Forwards the converter's progress value unchanged when a client callback is set; when none
    /// is set, the event is dropped.
    /// </summary>
    public static void myProgressCallback(short progress)
    {
        if (DD2raster.pCallback != null)
        {
            DD2raster.pCallback.OnProgress(progress);
        }
    }

    /// <summary>
    /// The phase arrives as an int and is narrowed to short for ICallback.OnPhase; out-of-range
    /// values wrap, so 70000 would reach the client as 4464.
    /// </summary>
    public static void myPhaseCallback(int phase)
    {
        if (DD2raster.pCallback != null)
        {
            DD2raster.pCallback.OnPhase((short)phase);
        }
    }

    /// <summary>
    /// Copies all three native strings into managed ones before calling OnError, so the client
    /// never holds converter memory; the id is narrowed to short in the same way as the phase.
    /// </summary>
    public static unsafe void myErrorCallback(int id, sbyte *str, sbyte *str1, sbyte *str2)
    {
        if (DD2raster.pCallback != null)
        {
            string text = new string(str);
            string text1 = new string(str1);
            string text2 = new string(str2);
            DD2raster.pCallback.OnError((short)id, text, text1, text2);
        }
    }

    /// <summary>
    /// The client's answer goes back to the converter, which stops on any value other than 0; 0
    /// while no client callback is registered.
    /// </summary>
    public static int myAbortCallback()
    {
        if (DD2raster.pCallback != null)
        {
            return DD2raster.pCallback.OnAbort();
        }
        return 0;
    }

    /// <summary>
    /// Empties the buffer list by clearing its head, the manager's first int, which SafeAllocate
    /// then links new nodes onto.
    /// </summary>
    public static unsafe ATL._ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager *InitSafeAllocBufferManager(ATL._ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager *manager)
    {
        *(int *)manager = 0;
        return manager;
    }

    /// <summary>
    /// Allocates 8 extra bytes for a node prefix, stores the old list head in the node's first int,
    /// makes the node the new head, and returns the address just past the prefix. A 100-byte
    /// request therefore mallocs 108 bytes, and nodes form a newest-first chain.
    /// </summary>
    public static unsafe void *SafeAllocate(ATL._ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager *manager, uint nRequestedSize)
    {
        ATL._ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager.CAtlSafeAllocBufferNode *node =
            (ATL._ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager.CAtlSafeAllocBufferNode *)malloc(nRequestedSize + 8u);
        // On failure this returns null and leaves the list unchanged; unlike
        // AllocateTempBufferHeap, it does not throw.
        if (node == null)
        {
            return null;
        }
        *(int *)node = *(int *)manager;
        *(int *)manager = (int)node;
        return (void *)((byte *)node + 8);
    }

    /// <summary>
    /// Clears the data pointer in the buffer's first int; AllocateTempBuffer or
    /// AllocateTempBufferBytes sets it before use.
    /// </summary>
    public static unsafe ATL.CTempBuffer *InitTempBuffer(ATL.CTempBuffer *buffer)
    {
        *(int *)buffer = 0;
        return buffer;
    }

    /// <summary>
    /// Frees only heap storage: when the data pointer equals the inline area at offset 4, nothing
    /// is freed. After InitTempBuffer alone the pointer is 0, so free receives null, which the C
    /// runtime ignores.
    /// </summary>
    public static unsafe void ReleaseTempBuffer(ATL.CTempBuffer *buffer)
    {
        if (*(int *)buffer != (int)((byte *)buffer + 4))
        {
            FreeTempBufferHeap(buffer);
        }
    }

    /// <summary>
    /// Returns the current data pointer, which is the inline area, a heap block, or 0 before any
    /// allocation.
    /// </summary>
    public static unsafe sbyte *GetTempBufferData(ATL.CTempBuffer *buffer)
    {
        return (sbyte *)*(int *)buffer;
    }

    /// <summary>
    /// Requests of up to 128 use the inline area 4 bytes into the buffer, and larger ones get a
    /// heap block from AllocateTempBufferHeap, which throws instead of returning null. For example,
    /// 128 stays inline and 129 goes to the heap.
    /// </summary>
    public static unsafe sbyte *AllocateTempBuffer(ATL.CTempBuffer *buffer, uint nElements)
    {
        if (nElements > 128u)
        {
            AllocateTempBufferHeap(buffer, nElements);
        }
        else
        {
            *(int *)buffer = (int)((byte *)buffer + 4);
        }
        return (sbyte *)*(int *)buffer;
    }

    /// <summary>
    /// Frees the converted text only when it lives outside the inline area at offset 4, as
    /// ReleaseTempBuffer does; a null pointer left by InitConvertedString reaches free, which
    /// ignores it.
    /// </summary>
    public static unsafe void ReleaseConvertedString(ATL.CW2AEX *converted)
    {
        int psz = *(int *)converted;
        if (psz != (int)((byte *)converted + 4))
        {
            free((void *)psz);
        }
    }

    /// <summary>
    /// Returns the converted single-byte text, or null when InitConvertedString was given null.
    /// </summary>
    public static unsafe sbyte *GetConvertedString(ATL.CW2AEX *converted)
    {
        return (sbyte *)*(int *)converted;
    }

    /// <summary>
    /// The source's first int points at character data, so stepping back 16 bytes gives its
    /// CStringData block. That block is passed to CloneData, and the target is pointed 16 bytes
    /// into the returned block.
    /// </summary>
    public static unsafe ATL.CStringT *CopyString(ATL.CStringT *target, ATL.CStringT *strSrc)
    {
        ATL.CStringData *data = CloneData((ATL.CStringData *)(*(int *)strSrc - 16));
        *(int *)target = (int)((byte *)data + 16);
        return target;
    }

    /// <summary>
    /// Uses the same 128 threshold as AllocateTempBuffer, applied to a byte count; both leave the
    /// chosen address in the first int, which ReleaseTempBuffer later compares with the inline
    /// area.
    /// </summary>
    public static unsafe sbyte *AllocateTempBufferBytes(ATL.CTempBuffer *buffer, uint nBytes)
    {
        if (nBytes > 128u)
        {
            AllocateTempBufferHeap(buffer, nBytes);
        }
        else
        {
            *(int *)buffer = (int)((byte *)buffer + 4);
        }
        return (sbyte *)*(int *)buffer;
    }

    /// <summary>
    /// Frees the data pointer unconditionally; ReleaseTempBuffer calls it only after checking that
    /// the pointer is not the inline area.
    /// </summary>
    public static unsafe void FreeTempBufferHeap(ATL.CTempBuffer *buffer)
    {
        free((void *)*(int *)buffer);
    }

    /// <summary>
    /// Converts a null-terminated UTF-16 string to single-byte text in the given code page and
    /// keeps the output pointer in the first int of converted; a failed conversion raises the last
    /// Win32 error through AtlThrowLastWin32.
    /// </summary>
    public static unsafe void InitConvertedString(ATL.CW2AEX *converted, ushort *psz, uint nCodePage)
    {
        if (psz == null)
        {
            *(int *)converted = 0;
        }
        else
        {
            // The length includes the terminator, so the terminator is converted too: "abc" gives
            // 4.
            int nLengthW = lstrlenW(psz) + 1;
            // Output is sized at two bytes per UTF-16 unit: "abc" needs 8 bytes, while a
            // 70-character string needs 142, which exceeds 128 and takes the heap path.
            int nLengthA = nLengthW << 1;
            if (nLengthA > 128)
            {
                int buffer = (int)malloc((uint)nLengthA);
                *(int *)converted = buffer;
                // A null from malloc raises E_OUTOFMEMORY through AtlThrow.
                if (buffer == 0)
                {
                    AtlThrow(E_OUTOFMEMORY);
                }
            }
            // Converts with flags 0 and no default character; a return of zero means the
            // conversion failed.
            if (WideCharToMultiByte(nCodePage, 0u, psz, nLengthW, (sbyte *)*(int *)converted, nLengthA, null, null) == 0)
            {
                AtlThrowLastWin32();
            }
        }
    }

    /// <summary>
    /// Uses the same pointer arithmetic as CopyString, here for CSimpleStringT: the target ends up
    /// referring to CloneData's result rather than to the source block.
    /// </summary>
    public static unsafe ATL.CSimpleStringT *CopySimpleString(ATL.CSimpleStringT *target, ATL.CSimpleStringT *strSrc)
    {
        ATL.CStringData *data = (ATL.CStringData *)(*(int *)strSrc - 16);
        *(int *)target = (int)((byte *)CloneData(data) + 16);
        return target;
    }

    /// <summary>
    /// Returns the MFC string manager as AfxGetStringManager gives it.
    /// </summary>
    public static unsafe ATL.IAtlStringMgr *GetStringManager()
    {
        return AfxGetStringManager();
    }

    /// <summary>
    /// Returns the same address SafeAllocate handed out for this node, 8 bytes past its start.
    /// </summary>
    public static unsafe void *GetBufferNodeData(ATL._ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager.CAtlSafeAllocBufferNode *node)
    {
        return (void *)((byte *)node + 8);
    }

    /// <summary>
    /// Unlike AllocateMemory and SafeAllocate, a null from malloc raises E_OUTOFMEMORY through
    /// AtlThrow; the pointer is stored in the buffer's first int only after that check.
    /// </summary>
    public static unsafe void AllocateTempBufferHeap(ATL.CTempBuffer *buffer, uint nBytes)
    {
        sbyte *data = (sbyte *)malloc(nBytes);
        if (data == null)
        {
            AtlThrow(E_OUTOFMEMORY);
        }
        *(int *)buffer = (int)data;
    }

    /// <summary>
    /// Points the string at character data 16 bytes into pData; GetStringData undoes this by
    /// subtracting 16.
    /// </summary>
    public static unsafe void AttachStringData(ATL.CSimpleStringT *str, ATL.CStringData *pData)
    {
        *(int *)str = (int)((byte *)pData + 16);
    }

    /// <summary>
    /// Does the inverse of AttachStringData, recovering the CStringData block from the string's
    /// character pointer.
    /// </summary>
    public static unsafe ATL.CStringData *GetStringData(ATL.CSimpleStringT *str)
    {
        return (ATL.CStringData *)(*(int *)str - 16);
    }

    /// <summary>
    /// Raises E_OUTOFMEMORY through AtlThrow, so callers need not spell out the code.
    /// </summary>
    public static void AtlThrowOutOfMemory()
    {
        AtlThrow(E_OUTOFMEMORY);
    }

    public static int main()
    {
        return 0;
    }
}
