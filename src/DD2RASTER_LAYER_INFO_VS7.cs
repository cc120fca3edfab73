/*
 * Layer name with four flags, stored as int values rather than bool.
 */
using System;

[Serializable]
public class DD2RASTER_LAYER_INFO_VS7
{
    public String name;
    public int isFrozen;
    public int isLocked;
    public int isOff;
    public int isPlottable;

}
