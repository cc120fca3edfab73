/*
 * Four text fields of image metadata, carried in the parameters' imageInfo field.
 */
using System;

[Serializable]
public class DD2RASTER_IMAGE_INFO_VS7
{
    public String m_pchTitle;
    public String m_pchArtist;
    public String m_pchCopyright;
    public String m_pchDescription;
}
