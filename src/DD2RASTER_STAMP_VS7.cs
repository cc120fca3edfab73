/*
 * Settings held in the parameters' stamp field: an enable flag, a type, text with font, size,
 * rotation and color, a drawing or image file, and placement values.
 */
using System;

[Serializable]
public class DD2RASTER_STAMP_VS7
{
	public int m_nEnableStamp;

	public int m_nType;

	public String m_pchText;

	public String m_pchTextFont;
	public int m_nTextSize;
	public int m_nTextRotation;
	public int m_nTextColor;

	public String m_pchDxfdwgFile;
	public String m_pchImageFile;
	public int m_nPosition;
	public int m_nHorzPos;
	public int m_nVertPos;
}
