/*
 * One entry of the parameters' color-to-width map: a color and linetype key with a long value.
 */
using System;

[Serializable]
public class DD2RASTER_COLOR_TO_WIDTH_MAP_VS7
{
    public int keyColor;
    public String keyLinetype;
    public long value;
}
