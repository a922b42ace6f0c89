using Microsoft.Win32;
using System;
using System.Text.Json;
using H.Pipes;
using H.IpcGenerators;
using PelneZaContracts.DataType;

namespace PelneZa
{
    public class SetHDRStatusServerMethod : RunMethodRequest
    {
        /// <param name="deviceName">No further explanation needed.</param>
        /// <param name="isEnable">No further explanation needed.</param>
        /// <param name="product">No further explanation needed.</param>
        public SetHDRStatusServerMethod(string deviceName, bool? isEnable, ProductLine? product)
        {
            Name = "SetHDRStatus";
            // The checks run in argument order, so the first null argument names the exception's
            // parameter.
            DeviceName = deviceName ?? throw new ArgumentNullException(nameof(deviceName));
            IsEnable = isEnable ?? throw new ArgumentNullException(nameof(isEnable));
            // All three values are required. After construction each property is non-null, but the
            // public setters can still assign null.
            Product = product ?? throw new ArgumentNullException(nameof(product));
        }

        /// <summary>
        /// No further explanation needed.
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// No further explanation needed.
        /// </summary>
        public bool? IsEnable { get; set; }

        /// <summary>
        /// No further explanation needed.
        /// </summary>
        public ProductLine? Product { get; set; }
    }
}
