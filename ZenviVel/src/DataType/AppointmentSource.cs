/*
 * Origin of an appointment: local, cloud, or SelfK.
 */
namespace ZenviVel.DataType;
public enum AppointmentSource
{
    Local = 0,
    Cloud = 1,
    SelfK = 2
}
