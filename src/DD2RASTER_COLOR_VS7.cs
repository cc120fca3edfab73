/*
 * RGB color of three shorts, used as the parameters' bgcolor; the constructor runs Defaults(),
 * which sets all three to 0.
 */
using System;

[Serializable]
public class DD2RASTER_COLOR_VS7
{
    //-----------------------------
    // Data fields
    public short r;
    public short g;
    public short b;

    public DD2RASTER_COLOR_VS7()
    {
        Defaults();
    }

    public void Defaults()
    {
        b = 0;
        g = 0;
        r = 0;
    }
}
