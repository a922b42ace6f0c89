/*
 * Describes one RGB test pattern with a serial number and delay time, and orders patterns by R,
 * then G, then B.
 */
using System;

namespace ZenviVel.DataType
{
    public class PatternData : IComparable<PatternData>
    {
        public int PatternSN { get; set; } = 0;
        public int DelayTime { get; set; } = 0;
        public int R { get; set; } = 0;
        public int G { get; set; } = 0;
        public int B { get; set; } = 0;

        public PatternData(int r = 0, int g = 0, int b = 0)
        {
            R = r;
            G = g;
            B = b;
        }


        /// <summary>
        /// A later channel is compared only when the earlier ones are equal, so (10,5,0) against
        /// (10,3,9) is positive because of G. A null other returns -1, so instances sort before
        /// null.
        /// </summary>
        public int CompareTo(PatternData? other)
        {
            if (other == null) return -1;
            else if (R.CompareTo(other.R) == 0)
            {
                if (G.CompareTo(other.G) == 0)
                {
                    return B.CompareTo(other.B);
                }
                else
                    return G.CompareTo(other.G);
            }
            else
                return R.CompareTo(other.R);
        }

    }
}
