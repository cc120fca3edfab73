// Windows, MFC and ATL types named by Module's imports and helpers. They are reached only through
// pointers, and the helpers read them by byte offset, so none declares a field.

internal struct HWND__ { }

internal struct _OSVERSIONINFOA { }

internal struct CDumpContext { }

internal struct IConversion { }

namespace ATL
{
    internal struct IAtlStringMgr { }

    internal struct CStringData { }

    internal struct CFileTimeSpan { }

    internal struct CTempBuffer { }

    internal struct CW2AEX { }

    internal struct CStringT { }

    internal struct CSimpleStringT { }

    namespace _ATL_SAFE_ALLOCA_IMPL
    {
        internal struct CAtlSafeAllocBufferManager
        {
            public struct CAtlSafeAllocBufferNode { }
        }
    }
}
