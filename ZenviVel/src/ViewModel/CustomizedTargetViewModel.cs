/*
 * Bindable checked, locked and enabled flags for a CustomizedTarget. IsEnabled is stored
 * separately and does not follow IsLocked.
 */
using ZenviVel.CalibrationTarget;
namespace ZenviVel.ViewModel;

public class CustomizedTargetViewModel : ViewModelBase
{

    #region Fields
    private bool mIsChecked = false;
    private bool mIsLocked = false;
    private bool mIsEnabled = true;
    #endregion

    #region Constructor
    public CustomizedTargetViewModel()
    {
    }

    #endregion

    #region Properties
    public bool IsChecked
    {
        get { return mIsChecked; }
        set { SetValue(ref mIsChecked, value); }
    }

    public bool IsLocked
    {
        get { return mIsLocked; }
        set { SetValue(ref mIsLocked, value); }
    }

    public bool IsEnabled {
        get { return mIsEnabled; }
        set { SetValue(ref mIsEnabled, value); }
    }

    /// <summary>
    /// An auto-property, so assigning Target raises no change notification.
    /// </summary>
    public CustomizedTarget Target { get; set; }

    #endregion
}
