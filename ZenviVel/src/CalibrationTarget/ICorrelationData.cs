using ZenviVel.Calibrator;
using ZenviVel.DataType;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ZenviVel.CalibrationTarget
{
    /// <summary>
    /// Input to sensor correlation, with separate data sets for uniformity correction off and on.
    /// </summary>
    public interface ICorrelationData
    {
        string ModelName { get; set; }
        string SerialNumber { get; set; }
        /// <summary>
        /// 是否支持 UC (Uniformity Correction)
        /// </summary>
        bool IsSupportUC { get; set; }
        /// <summary>
        /// UC 关闭时的相关配置/数据集合
        /// </summary>
        List<CorrelationDataSet> UcOffCorrelationData { get; set; }
        /// <summary>
        /// UC 开启时的相关配置/数据集合
        /// </summary>
        List<CorrelationDataSet> UcOnCorrelationData { get; set; }
        /// <summary>
        /// Calibrator Parameter
        /// </summary>
        CalibratorConnectParameter CalibratorParameter { get; set; }
        /// <summary>
        /// Names of the correlation steps to run.
        /// </summary>
        List<string> CorrelationSteps { get; set; } 
    }
}
