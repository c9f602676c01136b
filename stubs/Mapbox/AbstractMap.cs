// Stand-in for Mapbox's Mapbox.Unity.Map.AbstractMap (headless map renderer): holds centre and zoom, draws no tiles, and places geographic points by web-mercator projection around the centre.
using System;
using Mapbox.Utils;
using UnityEngine;
using UnityEngine.StandIn;

namespace Mapbox.Unity.Map
{
    public class AbstractMap : MonoBehaviour, IShowable
    {
        /// <summary>Size, in local units, of one map tile at the current zoom.</summary>
        [SerializeField]
        float unityTileSize = 100f;

        [SerializeField]
        Vector2d centerLatitudeLongitude;

        [SerializeField]
        float zoom = 16f;

        ImageryLayer imageLayer = new ImageryLayer();

        public float Zoom
        {
            get { return zoom; }
        }

        public ImageryLayer ImageLayer
        {
            get
            {
                if (imageLayer == null)
                {
                    imageLayer = new ImageryLayer();
                }
                return imageLayer;
            }
        }

        /// <summary>Moves the map to a new centre (latitude, longitude) and zoom.</summary>
        public void UpdateMap(Vector2d latLon, float zoom)
        {
            centerLatitudeLongitude = latLon;
            this.zoom = zoom;
        }

        /// <summary>
        /// The world position of a (latitude, longitude) point: east is +x, north is +z, the map
        /// centre is at the map object's position, and one tile of the current zoom spans
        /// unityTileSize units scaled by the map object's scale. No terrain, so y is the map's y.
        /// </summary>
        public Vector3 GeoToWorldPosition(Vector2d latitudeLongitude, bool queryHeight = true)
        {
            double tiles = Math.Pow(2.0, zoom);
            double px = MercatorX(latitudeLongitude.y) * tiles;
            double py = MercatorY(latitudeLongitude.x) * tiles;
            double cx = MercatorX(centerLatitudeLongitude.y) * tiles;
            double cy = MercatorY(centerLatitudeLongitude.x) * tiles;

            float scale = transform.localScale.x;
            var offset = new Vector3(
                (float)((px - cx) * unityTileSize * scale),
                0f,
                (float)((cy - py) * unityTileSize * scale));
            return transform.position + offset;
        }

        public string Show()
        {
            return "map centre " + centerLatitudeLongitude + ", zoom " + zoom.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + ImageLayer.SourceType;
        }

        // Web-mercator position of a longitude, 0..1 from west to east.
        static double MercatorX(double longitude)
        {
            return (longitude + 180.0) / 360.0;
        }

        // Web-mercator position of a latitude, 0..1 from north to south.
        static double MercatorY(double latitude)
        {
            double lat = Math.Max(-85.05112878, Math.Min(85.05112878, latitude)) * Math.PI / 180.0;
            return (1.0 - Math.Log(Math.Tan(lat) + 1.0 / Math.Cos(lat)) / Math.PI) / 2.0;
        }
    }

    /// <summary>The map's imagery layer: keeps the chosen source.</summary>
    [Serializable]
    public class ImageryLayer
    {
        ImagerySourceType sourceType = ImagerySourceType.MapboxStreets;

        internal ImagerySourceType SourceType
        {
            get { return sourceType; }
        }

        public void SetLayerSource(ImagerySourceType imageSource)
        {
            sourceType = imageSource;
        }
    }

    public enum ImagerySourceType
    {
        MapboxStreets,
        MapboxSatellite
    }
}
