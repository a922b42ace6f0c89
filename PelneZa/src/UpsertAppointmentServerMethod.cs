using System;
using PelneZaContracts.DataType;
using H.IpcGenerators;
using H.Pipes;

namespace PelneZa
{
    public class UpsertAppointmentServerMethod : RunMethodRequest
    {
        /// <param name="appointmentScheduleData">No further explanation needed.</param>
        /// <param name="lastTriggerDate">No further explanation needed.</param>
        public UpsertAppointmentServerMethod(AppointmentScheduleData appointmentScheduleData, DateTimeOffset? lastTriggerDate, ProductLine? product)
        {
            Name = "UpsertAppointment";
            // The checks run in argument order, so the first null argument decides which parameter
            // the exception reports.
            AppointmentScheduleData = appointmentScheduleData ?? throw new ArgumentNullException(nameof(appointmentScheduleData));
            // A null lastTriggerDate throws rather than being stored, so every new request carries
            // a date. The setter can still assign null later.
            LastTriggerDate = lastTriggerDate ?? throw new ArgumentNullException(nameof(lastTriggerDate));
            Product = product ?? throw new ArgumentNullException(nameof(product));
        }

        /// <summary>
        /// No further explanation needed.
        /// </summary>
        public AppointmentScheduleData AppointmentScheduleData { get; set; }
        /// <summary>
        /// No further explanation needed.
        /// </summary>
        public DateTimeOffset? LastTriggerDate { get; set; }
        /// <summary>
        /// No further explanation needed.
        /// </summary>
        public ProductLine? Product { get; set; }
    }
}
