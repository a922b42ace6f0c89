/*
 * Bindable state for one appointment: its AppointmentData, a checked flag and a lock flag.
 * IsEnable is always the inverse of IsLocked.
 */
using ZenviVel.Appointment;

namespace ZenviVel.ViewModel;

public class AppointmentViewModel : ViewModelBase
{
    #region Fields

    private bool _isChecked = false;
    private bool _isLocked = false;
    private AppointmentData _appointment = new AppointmentData();
    #endregion

    #region Properties
    public bool IsChecked
    {
        get { return _isChecked; }
        set { SetValue(ref _isChecked, value); }
    }

    public AppointmentData Data
    {
        get
        {
            return _appointment;
        }
        set
        {
            SetValue(ref _appointment, value);
        }
    }

    public bool IsLocked
    {
        get { return _isLocked; }
        set
        {
            // IsEnable has no field of its own, so its change is raised by hand whenever IsLocked
            // is set.
            SetValue(ref _isLocked, value);
            OnPropertyChanged(nameof(IsEnable));

        }
    }

    public bool IsEnable
    {
        get { return !IsLocked; }
    }
    #endregion
}
