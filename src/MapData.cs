using Mapbox.Json;
using UnityEngine;

/// <summary>
/// Map Data class contains All Map Details Such as latitude , longitude and map textures.
/// </summary>
public class MapData
{
	public JSONObject mapJsonData;
	public Texture satiliteTexture;
	public Texture normalTexture;

	/// <summary>
	/// The center longitude.
	/// </summary>
	public double centerLongitude;
	/// <summary>
	/// The center latitude.
	/// </summary>
	public double centerLatitude;

	/// <summary>
	/// The ar x factor.
	/// </summary>
	public double arXFactor;

	/// <summary>
	/// The ar y factor.
	/// </summary>
	public double arYFactor;

	/// <summary>
	/// The top left longitude.
	/// </summary>
	public double topLeftLongitude;

	/// <summary>
	/// The top left latitude.
	/// </summary>
	public double topLeftLatitude;
	/// <summary>
	/// The top right longitude.
	/// </summary>
	public double topRightLongitude;

	/// <summary>
	/// The top right latitude.
	/// </summary>
	public double topRightLatitude;

	/// <summary>
	/// The bottom right longitude.
	/// </summary>
	public double bottomRightLongitude;
	/// <summary>
	/// The bottom right latitude.
	/// </summary>
	public double bottomRightLatitude;

	/// <summary>
	/// The takeoff latitude.
	/// </summary>
	public double takeoffLatitude;
	/// <summary>
	/// The takeoff longitude.
	/// </summary>
	public double takeoffLongitude;

	/// <summary>
	/// The map image width.
	/// </summary>
	public static double mapImageWidth = 1280;
	/// <summary>
	/// The map image height.
	/// </summary>
	public static double mapImageHeight = 720;

	/// <summary>
	/// The map x factor.
	/// </summary>
	public double mapXFactor=1;
	/// <summary>
	/// The map y factor.
	/// </summary>
	public double mapYFactor=1;


}
