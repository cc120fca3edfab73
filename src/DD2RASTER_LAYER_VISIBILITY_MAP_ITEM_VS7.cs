/*
 * Serializable record pairing a layer name with an integer visibility flag.
 */
using System;

[Serializable]
public class DD2RASTER_LAYER_VISIBILITY_MAP_ITEM_VS7
{
    public string name;
    public int visible;
};
