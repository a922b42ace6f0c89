using System;
using PelneZaContracts.DataType;
using H.IpcGenerators;

namespace PelneZa
{
    public class SetCalibrationManagementStateServerMethod : RunMethodRequest
    {
        /// <param name="isEnabled">No further explanation needed.</param>
        /// <param name="product">No further explanation needed.</param>
        public SetCalibrationManagementStateServerMethod(bool? isEnabled, ProductLine? product)
        {
            Name = "SetCalibrationManagementState";
            // false is a real value here, and only null is rejected.
            IsEnabled = isEnabled ?? throw new ArgumentNullException(nameof(isEnabled));
            // Both values are required. A new request holds non-null values, but the nullable
            // setters can still clear them.
            Product = product ?? throw new ArgumentNullException(nameof(product));
        }

        /// <summary>
        /// No further explanation needed.
        /// </summary>
        public bool? IsEnabled { get; set; }

        /// <summary>
        /// No further explanation needed.
        /// </summary>
        public ProductLine? Product { get; set; }
    }
}
