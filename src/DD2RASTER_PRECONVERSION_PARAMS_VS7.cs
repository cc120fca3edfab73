/*
 * Preconversion options: a viewport-boundary flag and a layer visibility list whose count sits in
 * a separate field.
 */
using System;

[Serializable]
public class DD2RASTER_PRECONVERSION_PARAMS_VS7
{
	public int hideViewportBoundary;

	public DD2RASTER_LAYER_VISIBILITY_MAP_ITEM_VS7[] layerVisibilityMap;
	public int layerVisibilityMapSize;


	/// <summary>
	/// Starts the list empty rather than null.
	/// </summary>
	public DD2RASTER_PRECONVERSION_PARAMS_VS7()
	{
		layerVisibilityMap = new DD2RASTER_LAYER_VISIBILITY_MAP_ITEM_VS7[0];
	}

}
