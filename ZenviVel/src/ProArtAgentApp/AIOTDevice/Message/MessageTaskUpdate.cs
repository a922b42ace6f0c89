/*
 * Converts task update data into a taskUpdate message, copying the appointment fields and, for
 * state 2, mapping the result status to a numeric handleCode. handleCode stays null for any other
 * state and for statuses the switch does not list, so it is then left out of the JSON.
 */
using ZenviVel.DataType;
using ZenviVel.ProArtAgentApp.AIOTDevice.APIORM;

namespace ZenviVel.ProArtAgentApp.AIOTDevice.Message
{
    public class MessageTaskUpdate : AbstractMessage
    {
        public string appoId { get; set; }=string.Empty;
        public string appoTag { get; set; } = string.Empty;
        public long taskTimestamp { get; set; }
        public string profileName { get; set; } = string.Empty;
        public List<string> profileNameDetail { get; set; }
        public int state { get; set; }
        /// <summary>
        /// Not set by the constructor, so it serializes as an empty string unless assigned later.
        /// </summary>
        public string notes { get; set; }=string.Empty;
        public int? handleCode { get; set; }

        public MessageTaskUpdate(TaskUpdateData data) : base("taskUpdate")
        {
            this.appoId = data.appoId;
            this.appoTag = data.appoTag;
            this.taskTimestamp = data.taskTimestamp;
            this.profileName = data.profileName;
            this.profileNameDetail = data.profileNameDetail;
            this.state = data.state;
            // Only state 2 carries a handle code; other states send none.
            if (data.state == 2)
            {
                switch(data.result)
                {
                    case AppointmentResultStatus.UnknowError:
                        this.handleCode = 0;
                        break;
                    case AppointmentResultStatus.MonitorConnectionError:
                        this.handleCode = 5;
                        break;
                    case AppointmentResultStatus.MonitorNotConnected:
                        this.handleCode = 4;
                        break;
                    // Both CloudAppointmentCheckError and AppointmentNotExist map to 402, so the
                    // receiver cannot tell them apart by code.
                    case AppointmentResultStatus.CloudAppointmentCheckError:
                        this.handleCode = 402;
                        break;
                    case AppointmentResultStatus.CalibratorError:
                        this.handleCode = 6;
                        break;
                    case AppointmentResultStatus.Cancelled:
                        this.handleCode = 1;
                        break;
                    case AppointmentResultStatus.Conflict:
                        this.handleCode = 401;
                        break;
                    case AppointmentResultStatus.AppointmentNotExist:
                        this.handleCode = 402;
                        break;
                    case AppointmentResultStatus.CalibrateError:
                        // Keeps the last two digits of HITError in the range 100 to 199, so
                        // HITError 1234 gives 100 + 34 = 134. A negative HITError gives a negative
                        // remainder in C#, so -7 gives 93.
                        this.handleCode = 100 + data.HITError % 100;
                        break;
                    case AppointmentResultStatus.TargetBrightnessOverCalibratorLimit:
                        this.handleCode = 160;
                        break;
                }
            }
        }
    }
}
