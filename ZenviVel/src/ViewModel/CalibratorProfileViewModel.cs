/*
 * Holds the CalibratorProfile passed to its constructor in a private field and exposes no members
 * of its own.
 */
using ZenviVel.Calibrator;

namespace ZenviVel.ViewModel;

/// <summary>
/// ViewModel of Calibrator
/// </summary>
public class CalibratorProfileViewModel
{
    #region Fields
    private CalibratorProfile _profile;
    #endregion

    #region Constructor
    public CalibratorProfileViewModel(CalibratorProfile profile)
    {
        _profile = profile;
    }
    #endregion
}
