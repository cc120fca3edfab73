using System.Runtime.InteropServices;

// Native structures of dd2rasterDll. The wrapper reaches them only through pointers, so each
// declares just the bytes that Module's helpers touch.

/// <summary>
/// An RGB colour, one byte a channel.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct DD2RASTER_COLOR
{
    public byte r;
    public byte g;
    public byte b;
}

/// <summary>
/// Conversion parameters; only the background colour, 84 bytes in, is reached from here.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal struct DD2RASTER_PARAMS
{
    [FieldOffset(84)]
    public DD2RASTER_COLOR bgcolor;
}

internal struct DD2RASTER_LAYOUT_INFO { }

internal struct DD2RASTER_PRECONVERSION_PARAMS { }

internal struct DD2RASTER_IMAGE_INFO { }

internal struct DD2RASTER_STAMP { }
