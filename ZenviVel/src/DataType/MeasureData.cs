
/*
 * Holds measured X, Y and Z values with an optional CT, and derives chromaticity x and y from
 * them; ColorPoint carries an x and y pair, either of which may be null.
 */
namespace ZenviVel.DataType
{
    public class MeasureData
    {
        public double X { get; set; } = 0;
        public double Y { get; set; } = 0;
        public double Z { get; set; } = 0;
        public double? CT { get; set; } = 0;

        public MeasureData()
        {
            
        }

        /// <summary>
        /// Turns chromaticity and luminance into X, Y and Z. With x 0.3, y 0.3 and lum 60, X is 60
        /// and Z is 80, and the x getter then returns 60/200 = 0.3. A y of 0 makes X and Z infinite
        /// or NaN, because double division does not throw.
        /// </summary>
        public MeasureData(double x, double y, double lum)
        {
            X = x/y * lum;
            Y = lum;
            Z = (1-x-y)/y * lum;
        }

        [Newtonsoft.Json.JsonIgnore]
        public double x{ 
            get
            {
                // Both getters return 0 when X+Y+Z is 0, so an all-zero measurement gives x and y
                // of 0.
                double sum = X+Y+Z;
                if(sum != 0)
                {
                    return X / sum;
                }
                else
                    return 0;
            } 
        }
        [Newtonsoft.Json.JsonIgnore]
        public double y
        {
            get
            {
                double sum = X + Y + Z;
                if (sum != 0)
                {
                    return Y / sum;
                }
                else
                    return 0;
            }
        }
    }

    public class ColorPoint
    {
        public double? x { get; set; }
        public double? y { get; set; }

        public ColorPoint() 
        {
        }
    }
}
