using ZenviVel.Calibrator;
using ZenviVel.DataType;
using System.Collections.Generic;

namespace ZenviVel.CalibrationTarget
{
    // Correlation Color Data Info
    public class CorrelationData : ICorrelationData
    {
        // Model Info
        public string ModelName { get; set; } = string.Empty; // Device ModelName

        /// <summary>
        /// Empty by default, unlike CalibrationData, which uses placeholder values.
        /// </summary>
        public string SerialNumber { get; set; } = string.Empty; // Device SerialNumber

        public bool IsSupportUC { get; set; } = false; // Check if Device Support UC

        /// <summary>
        /// Both UC lists start as null, not empty, so readers must check for null before iterating.
        /// </summary>
        public List<CorrelationDataSet> UcOffCorrelationData { get; set; } = null; //verify data

        public List<CorrelationDataSet> UcOnCorrelationData { get; set; } = null; //verify data

        // Calibrator Info
        public CalibratorConnectParameter CalibratorParameter { get; set; } = new CalibratorConnectParameter();

        /// <summary>
        /// Calibration Step
        /// Steps of Calibration, it's a order list of CalibrationStepGUID
        /// </summary>
        public List<string> CorrelationSteps { get; set; } = new List<string>();

        /// <summary>
        /// 0 by default. It is not set anywhere in this class.
        /// </summary>
        public int SupportedEmbeddedSensor { get; set; } = 0;
    }

    /// <summary>
    /// Patterns to display for one correlation pass, tagged with the light level and whether UC is
    /// on. Patterns starts empty, never null.
    /// </summary>
    public class CorrelationPatternData
    {
        public bool IsLowLight { get; set; } = false;

        public bool IsUCOn { get; set; } = false;

        public List<PatternData> Patterns { get; set; } = new List<PatternData>();
    }
}
