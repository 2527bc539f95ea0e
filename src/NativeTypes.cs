using System.Runtime.InteropServices;

// The native types that Module1 reaches by pointer. Each is opaque, with the size it has in the
// 32-bit process, and its fields are read by offset where they are used.

[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct _GUID { }

/// <summary>
/// A growable byte buffer: data pointer at 0, used size at 4, capacity at 8, two more ints at 12
/// and 16.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 20)]
internal struct aw { }

/// <summary>
/// A byte buffer laid out like the first three fields of aw.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct CBufferStringBase { }

[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct CBufferString { }

/// <summary>
/// A wide scratch buffer: pointer at 0, capacity in wide chars at 4.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct CWideScratchBuffer { }

/// <summary>
/// A narrow scratch buffer: pointer at 0, capacity in bytes at 4.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct CNarrowScratchBuffer { }

/// <summary>
/// An empty narrow string at 0, an empty wide string at 4, a CNarrowScratchBuffer at 8 and a
/// CWideScratchBuffer at 24.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct L_UTF8 { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CBufferHolder { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CBitmapHolder { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CCallbackHolder { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CTrackedObject { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CBindStatusCallback { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CSvgRasterizer { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct _BITMAPHANDLE { }

[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct CManageBufferSize { }

/// <summary>
/// Handle at 0, active flag at 4, and from 8 a wide name with room for a path.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 528)]
internal struct CRedirectLoadFromBuffer { }

[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct CRedirectSaveToBuffer { }

[StructLayout(LayoutKind.Sequential, Size = 72)]
internal struct CRedirectTo { }

[StructLayout(LayoutKind.Sequential, Size = 64)]
internal struct tagREDIRECTFUNCTIONS { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HWND__ { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HDC__ { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HBITMAP__ { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HENHMETAFILE__ { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct L_HFILE__ { }

[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct tagRECT { }

[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct tagXFORM { }

[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct tagENHMETARECORD { }

[StructLayout(LayoutKind.Sequential, Size = 108)]
internal struct tagENHMETAHEADER { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct tagHANDLETABLE { }

[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct _RTL_CRITICAL_SECTION { }

internal enum L_MEMORY_COMMAND {
    L_MEMORY_ADD,
    L_MEMORY_FREE
}

internal enum RESOURCE_TYPE {
    RES_TYPE_BUFFER
}

internal enum L_REDIRECT_TYPE { }

namespace std {
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct nothrow_t { }
}
