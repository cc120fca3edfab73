/*
 * Describes one layout: name, type, id, paper size and margins, rotation, and the limit, extent
 * and window corners with their widths and heights; the corner arrays are allocated by the
 * constructor.
 */
using System;

[Serializable]
public class DD2RASTER_LAYOUT_INFO_VS7
{
	public String name;
	public int type;
	public int id;
	public int validPlotSettings;
	public double paperwidth;
	public double paperheight;
	public double  leftmargin;
	public double  bottommargin;
	public double  rightmargin;
	public double topmargin;
	public int plotpaperunits;
	public int rotation;
	public double[] limmin;
	public double[] limmax;
	public double[] extmin;
	public double[] extmax;
	public double[] windowmin;
	public double[] windowmax;
	public double extentsWidth;
	public double extentsHeight;
	public double windowWidth;
	public double windowHeight;

	/// <summary>
	/// Allocates every corner array so none is null: limits and window corners get two coordinates,
	/// extents three; new arrays already hold zeros.
	/// </summary>
	public DD2RASTER_LAYOUT_INFO_VS7()
	{
		limmin= new double[2];
		limmin.Initialize();
		limmax = new double[2];
		limmax.Initialize();
		extmin = new double[3];
		extmin.Initialize();
		extmax = new double[3];
		extmax.Initialize();
		windowmin = new double[2];
		windowmin.Initialize();
		windowmax = new double[2];
		windowmax.Initialize();
	}

}
