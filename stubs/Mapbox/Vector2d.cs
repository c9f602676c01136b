// Stand-in for Mapbox's Mapbox.Utils.Vector2d: a double-precision pair (x = latitude, y = longitude as the callers pass them).
using System;
using System.Globalization;

namespace Mapbox.Utils
{
    [Serializable]
    public struct Vector2d
    {
        public double x;
        public double y;

        public Vector2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:F5}, {1:F5}", x, y);
        }
    }
}
