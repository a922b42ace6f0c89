
/*
 * Holds three double values named L, a and b, each starting at zero.
 */
namespace ZenviVel.DataType
{
    public class LabData
    {
        public double L { get; set; } = 0;
        public double a { get; set; } = 0;
        public double b { get; set; } = 0;

        public LabData()
        {
            
        }
    }
}
