using Microsoft.Win32;
using PelneZaContracts.DataType;
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using H.Pipes;
using H.IpcGenerators;

namespace PelneZa
{
    public class RemoveIccProfileServerMethod : RunMethodRequest
    {
        /// <param name="deviceName">No further explanation needed.</param>
        /// <param name="profile">No further explanation needed.</param>
        /// <param name="product">No further explanation needed.</param>
        public RemoveIccProfileServerMethod(string deviceName, string profile, ProductLine? product)
        {
            Name = "RemoveIccProfile";
            // The checks run in argument order, so the first null argument is the one the
            // exception names.
            DeviceName = deviceName ?? throw new ArgumentNullException(nameof(deviceName));
            Profile = profile ?? throw new ArgumentNullException(nameof(profile));
            // product is nullable, but a null throws, so a new request always has a value. The
            // public nullable setter can still set null later.
            Product = product ?? throw new ArgumentNullException(nameof(product));
        }

        /// <summary>
        /// No further explanation needed.
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// No further explanation needed.
        /// </summary>
        public string Profile { get; set; }

        /// <summary>
        /// No further explanation needed.
        /// </summary>
        public ProductLine? Product { get; set; }
    }
}
