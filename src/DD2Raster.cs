/*
 * Wraps a native conversion library in static managed methods that forward to Module functions and
 * return their integer results unchanged. Each string argument is copied into an ANSI unmanaged
 * buffer and passed as an sbyte pointer. That buffer is freed as soon as the native call returns.
 * Init registers Module's four callbacks before initializing. Open pushes the font, default-font
 * and xref paths from its parameter object before opening the file. Defs holds the integer codes
 * for modes, phases, formats, options and callback errors.
 */
using System;
using System.Runtime.InteropServices;

public class DD2raster
{
    /// <summary>
    /// Codes are mutable static int fields, and values repeat across groups because several groups
    /// start at 0. A number only has meaning together with the option it is passed for.
    /// </summary>
    public class Defs
    {
        public static int   MODE_DTP_DEMO_ = 0;
        public static int   MODE_DTP_STANDARD_ = 1;
        public static int   MODE_DTP_PRO_ = 2;

        public static int   PHASE_LOADING = 0;
        public static int   PHASE_VECTORIZATION = 1;
        public static int   PHASE_RASTERIZATION = 2;
        public static int   PHASE_DIRECT_VECTORIZATION = 3;

        /// <summary>
        /// Raster formats are numbered from 0 and vector formats from 10, with FORMAT_NONE at -1
        /// for no format.
        /// </summary>
        public static int   FORMAT_NONE = -1;
        public static int   FORMAT_TIFF = 0;
        public static int   FORMAT_JPEG = 1;
        public static int   FORMAT_PNG = 2;
        public static int   FORMAT_DIB = 3;
        public static int   FORMAT_PDF = 10;
        public static int   FORMAT_EPS = 11;
        public static int   FORMAT_HPGL = 12;
        public static int   FORMAT_EMF = 13;
        public static int   FORMAT_WMF = 14;
        public static int   FORMAT_SVG = 15;
        public static int   FORMAT_DWF = 16;

        /// <summary>
        /// Values repeat the digits of the version name, so VERSION_DWF_V42 is 42 rather than an
        /// index.
        /// </summary>
        public static int   VERSION_DWF_V55 = 55;
        public static int   VERSION_DWF_V42 = 42;
        public static int   VERSION_DWF_V60 = 60;

        public static int   COMPRESSION_DWF_ASCII = 0;
        public static int   COMPRESSION_DWF_BINARY_COMPRESSED = 1;
        public static int   COMPRESSION_DWF_BINARY = 2;

        public static int   LAYOUT_CONVERSION_DWF_MULTI_FILE = 0;       // each to a separate file
        public static int   LAYOUT_CONVERSION_DWF_SINGLE_FILE = 1;      // merged into one file
        public static int   LAYOUT_CONVERSION_TIFF_MULTI_FILE = 0;      // each to a separate file
        public static int   LAYOUT_CONVERSION_TIFF_SINGLE_FILE = 1;     // merged into one file
        public static int   LAYOUT_CONVERSION_PDF_DEFAULT = 0;          // each to a separate page (standard)
        public static int   LAYOUT_CONVERSION_PDF_PACK_LAYOUTS = 1;     // layouts merged into one page
        public static int   LAYOUT_CONVERSION_PDF_PACK_ALL = 2;         // all layouts merged into one page

        public static int   COMPRESSION_PDF_COMPRESSED = 0;
        public static int   COMPRESSION_PDF_ASCII = 1;

        public static int   COLORMODE_RGB = 0;
        public static int   COLORMODE_GRAYSCALE = 1;
        public static int   COLORMODE_BILEVEL = 2;

        public static int   ZOOM_EXTENTS = 0;
        public static int   ZOOM_LIMITS = 1;
        public static int   ZOOM_LASTSAVED = 2;

        public static int   LINECAPS_SQUARE = 0;
        public static int   LINECAPS_ROUNDED = 1;

        public static int   UNITS_MM = 0;
        public static int   UNITS_POINT = 1;
        public static int   UNITS_DRAWING = 2;

        /// <summary>
        /// Page rotation counts quarter turns: ROTATION_270 is 3, that is 3 × 90 degrees.
        /// </summary>
        public static int   ROTATION_0 = 0;
        public static int   ROTATION_90 = 1;
        public static int   ROTATION_180 = 2;
        public static int   ROTATION_270 = 3;

        public static int   STAMP_ENABLE_NONE = 0;
        public static int   STAMP_ENABLE_STAMP = 1;
        public static int   STAMP_ENABLE_WATERMARK = 2;

        public static int   STAMP_TYPE_TEXT = 0;
        public static int   STAMP_TYPE_DXFDWG = 1;
        public static int   STAMP_TYPE_IMAGE = 2;

        /// <summary>
        /// Stamp rotation has its own order, with 1 and 2 as the two 90-degree turns and 180 at 3.
        /// ROTATION_180 (2) and STAMP_ROTATION_180 (3) therefore cannot be swapped.
        /// </summary>
        public static int   STAMP_ROTATION_0 = 0;
        public static int   STAMP_ROTATION_90_LEFT = 1;
        public static int   STAMP_ROTATION_90_RIGHT = 2;
        public static int   STAMP_ROTATION_180 = 3;

        public static int   STAMP_POSITION_TOPLEFT = 0;
        public static int   STAMP_POSITION_TOPRIGHT = 1;
        public static int   STAMP_POSITION_BOTTOMLEFT = 2;
        public static int   STAMP_POSITION_BOTTOMRIGHT = 3;
        public static int   STAMP_POSITION_CENTER = 4;

        /// <summary>
        /// Each value is the bit count itself, so 24 means 24 bits per pixel, not an index.
        /// </summary>
        public static int   COLORDEPTH_1 = 1;
        public static int   COLORDEPTH_4 = 4;
        public static int   COLORDEPTH_8 = 8;
        public static int   COLORDEPTH_16 = 16;
        public static int   COLORDEPTH_24 = 24;
        public static int   COLORDEPTH_32 = 32;

        /// <summary>
        /// Numbered like the TIFF Compression tag values, so the list skips 6 and PackBits sits at
        /// 32773.
        /// </summary>
        public static int   TIFF_COMPRESSION_NONE = 1;
        public static int   TIFF_COMPRESSION_CCITTRLE = 2;
        public static int   TIFF_COMPRESSION_CCITTFAX3 = 3;
        public static int   TIFF_COMPRESSION_CCITTFAX4 = 4;
        public static int   TIFF_COMPRESSION_LZW = 5;
        public static int   TIFF_COMPRESSION_JPEG = 7;
        public static int   TIFF_COMPRESSION_PACKBITS = 32773;

        public static int   EMF_EMF_PLUS_DUAL = 0;
        public static int   EMF_EMF_PLUS_ONLY = 1;
        public static int   EMF_EMF_ONLY = 2;

        // layouts
        public static int   LAYOUT_MODEL_SPACE_ = 0;
        public static int   LAYOUT_PAPER_SPACE_ = 1;
        /// <summary>
        /// -1 lies outside the 0 and 1 used for model and paper space.
        /// </summary>
        public static int   LAYOUT_CURRENT_ = -1;

        // calc layout flag
        public static int   LAYOUT_CALC_FLAG_NONE_ = 0;
        public static int   LAYOUT_CALC_FLAG_EXTENTS_ = 1;
        public static int   LAYOUT_CALC_FLAG_LAST_SAVED_ = 2;

        // callback defines
        public static int   ERR_INTERNAL = -1;
        /// <summary>
        /// Codes fall in bands: -1 is internal, 0 to 2 are files that could not be opened, and 101
        /// to 105 are processing failures. The 1000-range INFO values and the 2000-range
        /// encrypted-file errors follow.
        /// </summary>
        public static int   ERR_UNABLE_TO_OPEN_INPUT_FILE = 0;
        public static int   ERR_UNABLE_TO_OPEN_FONT_FILE = 1;
        public static int   ERR_UNABLE_TO_OPEN_XREF_FILE = 2;
        public static int   ERR_INIT_FAILED = 101;
        public static int   ERR_CONVERSION_FAILED = 102;
        public static int   ERR_ABORT = 103;
        public static int   ERR_UNABLE_WRITE_TO_OUTPUT = 104;
        public static int   ERR_OUT_OF_MEMORY = 105;

        public static int   INFO_IMAGE_TYPE_AND_NAME = 1000;
        public static int   INFO_IMAGE_SIZE = 1001;

        // DWG DWF 2004+ password-encrypted file errors
        public static int   ERR_FILE_AC2004_IS_ENCRYPTED = 2000;
        public static int   ERR_FILE_AC2004_WRONG_PASSWORD = 2001;
    };

    /// <summary>
    /// Static, so one value is shared by every caller in the process, and it is null until
    /// assigned.
    /// </summary>
    public static ICallback pCallback = null;

    /// <summary>
    /// adinit is converted with StringToHGlobalAnsi; a null string gives IntPtr.Zero, and passing
    /// that to FreeHGlobal does nothing. The result of dd2rasterInit is returned as is, and the
    /// callback registration has no result to check.
    /// </summary>
    public static unsafe int Init(string adinit, int useTrueTypeFonts)
    {
        // The converter's events reach the client through Module's callbacks.
        Module.dd2rasterSetCallbacks(Module.progressCallback, Module.phaseCallback, Module.errorCallback, Module.abortCallback);
        // The unmanaged copy is released right after dd2rasterInit returns, so the pointer is
        // valid only for the length of that call.
        IntPtr p = Marshal.StringToHGlobalAnsi(adinit);
        int result = Module.dd2rasterInit((sbyte*)p.ToPointer(), useTrueTypeFonts);
        Marshal.FreeHGlobal(p);
        return result;
    }

    /// <summary>
    /// Marshals like Init but frees with ZeroFreeGlobalAllocAnsi, which overwrites the password
    /// bytes before releasing the buffer so they do not stay in freed unmanaged memory.
    /// </summary>
    public static unsafe int SetPassword(string passwd)
    {
        IntPtr p = Marshal.StringToHGlobalAnsi(passwd);
        int result = Module.dd2rasterSetPassword((sbyte*)p.ToPointer());
        Marshal.ZeroFreeGlobalAllocAnsi(p);
        return result;
    }

    /// <summary>
    /// Returns dd2rasterTerminate's result unchanged.
    /// </summary>
    public static int Terminate()
    {
        return Module.dd2rasterTerminate();
    }

    /// <summary>
    /// Returns the native abort state as an int, unchanged.
    /// </summary>
    public static int IsAbort()
    {
        return Module.dd2rasterIsAbort();
    }

    /// <summary>
    /// Applies three path settings from params_VS7 and only then opens path, so they are in place
    /// when the open runs. Only dd2rasterOpen's result is returned; the three setters' results are
    /// not looked at.
    /// </summary>
    public static unsafe int Open(string path, DD2RASTER_PARAMS_VS7 params_VS7)
    {
        // Each path gets its own buffer, freed right after its setter returns, so no pointer
        // outlives its call.
        IntPtr p1 = Marshal.StringToHGlobalAnsi(params_VS7.fontsPath);
        Module.dd2rasterSetFontsPath((sbyte*)p1.ToPointer());
        Marshal.FreeHGlobal(p1);

        // The field defaultFontsPath is passed to dd2rasterSetDefaultFont.
        IntPtr p2 = Marshal.StringToHGlobalAnsi(params_VS7.defaultFontsPath);
        Module.dd2rasterSetDefaultFont((sbyte*)p2.ToPointer());
        Marshal.FreeHGlobal(p2);

        IntPtr p3 = Marshal.StringToHGlobalAnsi(params_VS7.xrefPath);
        Module.dd2rasterSetXrefPath((sbyte*)p3.ToPointer());
        Marshal.FreeHGlobal(p3);

        IntPtr p = Marshal.StringToHGlobalAnsi(path);
        int result = Module.dd2rasterOpen((sbyte*)p.ToPointer());
        Marshal.FreeHGlobal(p);
        return result;
    }

    /// <summary>
    /// Returns dd2rasterClose's result unchanged.
    /// </summary>
    public static int Close()
    {
        return Module.dd2rasterClose();
    }

    /// <summary>
    /// No value is cached here, so each call asks the native side again for the count.
    /// </summary>
    public static int GetLayoutCount()
    {
        return Module.dd2rasterGetLayoutCount();
    }
}
