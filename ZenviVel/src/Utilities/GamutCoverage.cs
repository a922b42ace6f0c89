/*
 * Passes a target triangle and a sample triangle to a native cdecl function and returns its double
 * result unchanged. Each triangle is three X,Y rows in R, G, B order.
 */
using System.Runtime.InteropServices;
using System.Windows;

namespace ZenviVel.Utilities;

public class GamutCoverage
{
    private const string BriveriaDisplayMathDllPath = "BriveriaDisplayMath.dll";

    [DllImport(BriveriaDisplayMathDllPath, CallingConvention = CallingConvention.Cdecl)]
    private static extern double getCoveragePercentage(double[,] standard, int standardPointsCount, double[,] sample, int samplePointsCount);

    public static double GetAreaCoverage(Point targetR, Point targetG, Point targetB,
                                           Point sampleR, Point sampleG, Point sampleB)
    {
        // The count passed for each array is 3, matching its rows. A double[,] marshals as one
        // contiguous row-major buffer, so the native side sees X then Y for R, then G, then B.
        double[,] standard = new double[,]
        {
            { targetR.X, targetR.Y },
            { targetG.X, targetG.Y },
            { targetB.X, targetB.Y }
        };

        double[,] sample = new double[,]
        {
            { sampleR.X, sampleR.Y },
            { sampleG.X, sampleG.Y },
            { sampleB.X, sampleB.Y }
        };

        return getCoveragePercentage(standard, 3, sample, 3);
    }
}
