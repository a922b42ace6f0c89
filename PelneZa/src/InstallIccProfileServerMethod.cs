using Microsoft.Win32;
using PelneZaContracts.DataType;
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using H.Pipes;
using H.IpcGenerators;

namespace PelneZa
{
    public class InstallIccProfileServerMethod : RunMethodRequest
    {
        /// <param name="deviceName">No further explanation needed.</param>
        /// <param name="profilePath">No further explanation needed.</param>
        /// <param name="product">No further explanation needed.</param>
        public InstallIccProfileServerMethod(string deviceName, string profilePath, ProductLine? product)
        {
            Name = "InstallIccProfile";
            // The arguments are checked in order, so the first null one decides which parameter
            // the exception names.
            DeviceName = deviceName ?? throw new ArgumentNullException(nameof(deviceName));
            ProfilePath = profilePath ?? throw new ArgumentNullException(nameof(profilePath));
            // product is nullable, but a null throws, so a new request always holds a value. The
            // property stays nullable and settable.
            Product = product ?? throw new ArgumentNullException(nameof(product));
        }

        /// <summary>
        /// No further explanation needed.
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// No further explanation needed.
        /// </summary>
        public string ProfilePath { get; set; }

        /// <summary>
        /// No further explanation needed.
        /// </summary>
        public ProductLine? Product { get; set; }
    }
}
