/*
 * Maps x to Slope * x + Offset, clamping x to the X range first and the result to the Y range
 * after; InverseTransform clamps to Y, solves for x, then clamps to X. With defaults, non-negative
 * inputs return unchanged and negatives become 0.
 */
namespace ZenviVel.ZenviVelApp.CalibrationSettings
{
    public class LinearTransform
    {
        public double MinimumX { get; set; } = 0.0;
        public double MaximumX { get; set; } = double.MaxValue;
      
        public double MinimumY { get; set; } = double.MinValue;
        public double MaximumY { get; set; } = double.MaxValue;
         
        public double Slope { get; set; } = 1.0;
        public double Offset { get; set; } = 0.0;

        public double Transform(double x)
        {
            if (x < MinimumX)
            {
                x = MinimumX;
            }
            else if (x > MaximumX)
            {
                x = MaximumX;
            }

            // Example: Slope 2, Offset 10 and MaximumY 50 turn x = 30 into 70, clamped to 50;
            // inverting 50 then gives 20, not 30.
            var result = Slope * x + Offset;

            if (result < MinimumY)
            {
                result = MinimumY;
            }
            else if (result > MaximumY)
            {
                result = MaximumY;
            }

            return result;
        }

        public double InverseTransform(double y)
        {
            if (y < MinimumY)
            {
                y = MinimumY;
            }
            else if (y > MaximumY)
            {
                y = MaximumY;
            }

            // With Slope 0 this is infinite, which the clamp turns into MinimumX or MaximumX, or
            // NaN when y equals Offset, which passes both clamps unchanged.
            var result = (y - Offset) / Slope;

            if (result < MinimumX)
            {
                result = MinimumX;
            }
            else if (result > MaximumX)
            {
                result = MaximumX;
            }

            return result;
        }
    }
}
