using System;

public partial class DD2RASTER_PARAMS_VS7
{
    /// <summary>
    /// Gives every field its starting value; callable again to reuse an instance. The image size
    /// comes from the drawing, output is a single uncompressed 24-bit RGB TIFF per layout of the
    /// drawing's extents, and no font, xref or plot style path is set.
    /// </summary>
    public unsafe void Defaults()
    {
        width = 0;
        height = 0;
        autoSizeDetectFromInputFile = 1;

        marginLeft = 0;
        marginTop = 0;
        marginRight = 0;
        marginBottom = 0;
        autoFitOrientation = 0;

        dpiResolution = 96.0;

        rotation = DD2raster.Defs.ROTATION_0;

        outputFormat = DD2raster.Defs.FORMAT_TIFF;
        outputVersion = DD2raster.Defs.VERSION_DWF_V55;
        outputCompression = DD2raster.Defs.TIFF_COMPRESSION_NONE;
        outputLayoutConversion = DD2raster.Defs.LAYOUT_CONVERSION_TIFF_MULTI_FILE;
        outputJpegQuality = 75;
        outputPngTransparency = 0;

        colormode = DD2raster.Defs.COLORMODE_RGB;
        colorDepth = DD2raster.Defs.COLORDEPTH_24;
        bgcolor = new DD2RASTER_COLOR_VS7();
        zoommode = DD2raster.Defs.ZOOM_EXTENTS;

        color2widthMap = new DD2RASTER_COLOR_TO_WIDTH_MAP_VS7[0];
        linecaps = DD2raster.Defs.LINECAPS_SQUARE;
        color2widthUnits = DD2raster.Defs.UNITS_MM;
        color2widthMode = 0;
        arcInterpolationQuality = 0;
        clipBoundaryQuality = 0;

        displayProxiesAsAcis = 0;

        targetToMemory = 0;

        plotStyleFilePath = null;
        fontsPath = null;
        defaultFontsPath = null;
        xrefPath = null;

        AC2004PasswordTab = new String[0];

        imageInfo = new DD2RASTER_IMAGE_INFO_VS7();
        stamp = new DD2RASTER_STAMP_VS7();

        RecalculateTextWidth = false;

        preconversionParams = new DD2RASTER_PRECONVERSION_PARAMS_VS7();
    }
}
