using System;

namespace PridaRex.Helpers
{
    public class PositionHelper
    {
        /// <summary>
        /// Great-circle distance between two points: 'K' kilometres, 'N' nautical miles, any other
        /// unit statute miles.
        /// </summary>
        public double Distance(double lat1, double lon1, double lat2, double lon2, char unit)
        {
            double dLat = ToRad(lat2 - lat1), dLon = ToRad(lon2 - lon1);
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(ToRad(lat1)) * Math.Cos(ToRad(lat2)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            double km = 2 * 6371.0 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
            if (unit == 'K')
                return km;
            if (unit == 'N')
                return km / 1.852;
            return km / 1.609344;
        }

        static double ToRad(double deg) => deg * Math.PI / 180.0;
    }
}
