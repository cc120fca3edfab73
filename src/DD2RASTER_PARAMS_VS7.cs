/*
 * Conversion parameter set: output size, margins, DPI, rotation, format and compression choices,
 * color settings, line-width mapping, font and xref paths, passwords, and nested image info, stamp
 * and preconversion objects, with Defaults() run on every new instance.
 */
using System;

[Serializable]
public partial class DD2RASTER_PARAMS_VS7
{
    //-----------------------------
    // Data fields
     
    public int width;
    public int height;

    public int autoSizeDetectFromInputFile;
    
    public int marginLeft;
    public int marginTop;
    public int marginRight;
    public int marginBottom;
    public int autoFitOrientation;

    public double dpiResolution;		//output image's DPI

    public int rotation;	

    public int outputFormat;
    public int outputVersion;
    public int outputCompression;
    public int outputLayoutConversion;
    public int outputJpegQuality;
    public int outputPngTransparency;

    public int colormode;
    public int colorDepth;
    public DD2RASTER_COLOR_VS7 bgcolor;
    public int zoommode;

    /// <summary>
    /// Each entry keys a color and linetype to a long value; color2widthUnits and color2widthMode
    /// sit beside the map.
    /// </summary>
    public DD2RASTER_COLOR_TO_WIDTH_MAP_VS7[] color2widthMap;
    public int linecaps;
    public int color2widthUnits;
    public int color2widthMode;
    public int arcInterpolationQuality;
    public int clipBoundaryQuality;

    public int displayProxiesAsAcis;

    public int targetToMemory;

    public unsafe sbyte* plotStyleFilePath;
    public String fontsPath;
    public String defaultFontsPath;
    public String xrefPath;

    public String[] AC2004PasswordTab;

    public DD2RASTER_IMAGE_INFO_VS7 imageInfo;
    public DD2RASTER_STAMP_VS7 stamp;

    /// <summary>
    /// A managed bool, unlike the int flags used elsewhere in this class.
    /// </summary>
    public bool RecalculateTextWidth;

    public DD2RASTER_PRECONVERSION_PARAMS_VS7 preconversionParams;

    public DD2RASTER_PARAMS_VS7()
    {
        Defaults();
    }

}
