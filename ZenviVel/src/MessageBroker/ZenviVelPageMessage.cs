/*
 * Asks the main window to show a page, with model name and serial number strings that start empty.
 */
namespace ZenviVel.MessageBroker
{  
    /// <summary>
    /// Message to set main window page.
    /// </summary>
    public class ZenviVelPageMessage
    {
        /// <summary>
        /// Values are fixed from 0 to 6, so an int in that range casts to a named page.
        /// </summary>
        public enum PageIndex
        {
            ColorCalibration = 0,
            CustomizedTarget = 1,
            History = 2,
            Appointment = 3,
            Setting = 4,
            SensorCorrelation = 5,
            CloudManager = 6
        }
        public PageIndex SetPage { get; set; }
        public string ModelName { get; set; } = string.Empty;
        public string SerialNumber { get; set; } = string.Empty;
    }
}
