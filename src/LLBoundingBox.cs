/*
 * Latitude/longitude types for map shapes. LLPoint is a plain pair, and LLBoundingBox orders any
 * two corners so that Lat1 <= Lat2 and Lon1 <= Lon2.
 */
namespace HQ
{
    public class LLPoint
    {
        public double Lat;
        public double Lon;

        public LLPoint(double lat, double lon)
        {
            this.Lat = lat;
            this.Lon = lon;
        }
    }
    
    public class LLBoundingBox
    {
        public double Lat1 { get; set; }
        public double Lon1 { get; set; }
        public double Lat2 { get; set; }
        public double Lon2 { get; set; }
        
        /// <summary>
        /// x values are latitudes and y values longitudes. Example: (10, 5, 2, 7) gives Lat1 2,
        /// Lat2 10, Lon1 5 and Lon2 7, so Width is 8, Height 2 and Radius 4.
        /// </summary>
        public LLBoundingBox(double x1, double y1, double x2, double y2)
        {
            if (x1 < x2)
            {
                Lat1 = x1;
                Lat2 = x2;
            }
            else
            {
                Lat1 = x2;
                Lat2 = x1;
            }

            if (y1 < y2)
            {
                Lon1 = y1;
                Lon2 = y2;
            }
            else
            {
                Lon1 = y2;
                Lon2 = y1;
            }
        }

        public double Radius
        {
            get { return (Lat2 - Lat1) / 2; }
        }

        public double Height
        {
            get { return Lon2 - Lon1; }
        }
        
        public double Width
        {
            get { return Lat2 - Lat1; }
        }
    }
}
