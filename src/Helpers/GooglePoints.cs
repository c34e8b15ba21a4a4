/*
 * Decodes the encoded polyline format into map positions and supplies a JSON map style. Each
 * character minus 63 gives 5 data bits plus a continuation bit. Decoded values alternate between
 * latitude and longitude deltas, which are added up and divided by 100000. An empty string yields
 * an empty list.
 */
using System.Collections.Generic;
using Xamarin.Forms.GoogleMaps;

namespace PridaRex.Helpers
{
    public static class GooglePoints
    {
        /// <summary>
        /// Decodes a path in the encoded polyline format (coordinates at 1e5 precision).
        /// </summary>
        public static List<Position> Decode(string encodedPolyline)
        {
            var puntos = new List<Position>();
            int index = 0, lat = 0, lng = 0;
            while (index < encodedPolyline.Length)
            {
                // Latitude and longitude are deltas from the previous point, so they accumulate
                // across the loop. A final latitude with no longitude after it is dropped.
                lat += NextValue(encodedPolyline, ref index);
                if (index >= encodedPolyline.Length)
                    break;
                lng += NextValue(encodedPolyline, ref index);
                // For example, an accumulated latitude of 3850000 becomes 38.5 degrees.
                puntos.Add(new Position(lat / 1e5, lng / 1e5));
            }
            return puntos;
        }

        static int NextValue(string s, ref int index)
        {
            int result = 0, shift = 0, b;
            do
            {
                b = s[index++] - 63;
                // Each chunk adds its low 5 bits above the ones already read. A chunk value of
                // 0x20 or more means another chunk follows.
                result |= (b & 0x1f) << shift;
                shift += 5;
            } while (b >= 0x20 && index < s.Length);
            // The lowest bit marks a negative value. A raw value of 4 decodes to 2, and 3 decodes
            // to ~1, which is -2.
            return (result & 1) != 0 ? ~(result >> 1) : (result >> 1);
        }

        /// <summary>
        /// The map's style: points of interest and transit hidden.
        /// </summary>
        public static string MapStyle()
        {
            return "[{\"featureType\":\"poi\",\"stylers\":[{\"visibility\":\"off\"}]}," +
                   "{\"featureType\":\"transit\",\"stylers\":[{\"visibility\":\"off\"}]}]";
        }
    }
}
