// Stand-in for Mapbox namespaces that src imports but takes nothing from (Mapbox.Json, Mapbox.VectorTile.ExtensionMethods, Mapbox.Unity.MeshGeneration, Mapbox.Unity.MeshGeneration.Data, MapboxAccounts).
namespace Mapbox.Json
{
    /// <summary>Mapbox's bundled JSON serializer; no member is used.</summary>
    public static class JsonConvert
    {
    }
}

namespace Mapbox.VectorTile.ExtensionMethods
{
    /// <summary>Vector-tile extension methods; none is used.</summary>
    public static class VectorTileExtensions
    {
    }
}

namespace Mapbox.Unity.MeshGeneration
{
    /// <summary>Turns tiles into meshes; no member is used.</summary>
    public class MapVisualizer
    {
    }
}

namespace Mapbox.Unity.MeshGeneration.Data
{
    /// <summary>One map tile; no member is used.</summary>
    public class UnityTile : UnityEngine.MonoBehaviour
    {
    }
}

namespace MapboxAccounts
{
    /// <summary>Mapbox account token handling; no member is used.</summary>
    public static class MapboxAccount
    {
    }
}
