using PelneZaContracts.DataType;
using System;
using H.Pipes;
using H.IpcGenerators;

namespace PelneZa
{
    public class RemoveAppointmentServerMethod : RunMethodRequest
    {
        /// <param name="appointmentID">No further explanation needed.</param>
        /// <param name="product">No further explanation needed.</param>
        public RemoveAppointmentServerMethod(string appointmentID, ProductLine? product)
        {
            Name = "RemoveAppointment";
            // A null ID throws, but an empty ID passes unchecked.
            AppointmentID = appointmentID ?? throw new ArgumentNullException(nameof(appointmentID));
            // A null product throws, so a new request always has one. The nullable setter can
            // still clear it afterwards.
            Product = product ?? throw new ArgumentNullException(nameof(product));
        }

        /// <summary>
        /// No further explanation needed.
        /// </summary>
        public string AppointmentID { get; set; }
        /// <summary>
        /// No further explanation needed.
        /// </summary>
        public ProductLine? Product { get; set; }
    }
}
