using Microsoft.Extensions.Logging;
using ZenviVel.Models;
using ZenviVel.Utilities;
using System.Threading.Tasks;

namespace ZenviVel.ZenviVelCore
{
    /// <summary>
    /// Puts Windows into a neutral state for measuring one display and puts it back afterwards.
    /// BackupCurrentStatus records the state, PrepareCalibration switches off what would alter the
    /// measured colours (Windows display calibration, night light, colour filter, HDR) and puts the
    /// display in its native mode, and RecoverStatus restores what PrepareCalibration changed. It
    /// also undoes a change of the display's per-user profile setting made during the run, unless
    /// SetSoftwareCalibration recorded a software calibration whose new profile must stay in use.
    /// </summary>
    public class CalibrationPreConfigHelper
    {
        private readonly IDisplayModel _displayModel;
        private readonly ILogger _logger;

        private bool _isBackup = false;
        private bool _isPrepared = false;
        private bool _isSoftwareCalibrated = false;

        private bool _isHDREnabled = false;
        private bool _isNightLightEnabled = false;
        private bool _isColorFilterEnabled = false;
        private bool _isWcsManagementEnabled = false;
        private bool? _isUserDeviceProfileEnabled = null;
        private DotNetMonitorInfoCLR.DisplaySetting _displaySetting = null;
        private bool _isDisplaySettingChanged = false;

        public CalibrationPreConfigHelper(IDisplayModel displayModel, ILogger logger)
        {
            _displayModel = displayModel;
            _logger = logger;
        }

        public async Task BackupCurrentStatus()
        {
            var service = ZenviVel.PelneZa.PelneZaHelper.Instance;
            _isHDREnabled = AdvanceColorInfoHelper.GetHDRStatus(_displayModel.DevicePath) ?? false;
            _isNightLightEnabled = await service.GetNightLightStatus();
            _isColorFilterEnabled = await service.GetColorFilterStatus();
            _isWcsManagementEnabled = await service.GetWscManagementEnabled();
            _isUserDeviceProfileEnabled = WcsHelperExtensions.GetUserDeviceProfile(_displayModel.DeviceName);
            _displaySetting = _displayModel.GetCurrentSetting();
            _isBackup = true;
            _logger?.LogInformation("Backup status: HDR {HDR}, NightLight {NightLight}, ColorFilter {ColorFilter}, WcsManagement {Wcs}, UserDeviceProfile {UserProfile}",
                _isHDREnabled, _isNightLightEnabled, _isColorFilterEnabled, _isWcsManagementEnabled, _isUserDeviceProfileEnabled);
        }

        /// <summary>
        /// Switches off what is on and waits waitMilliseconds for the changes to take effect when
        /// anything changed (0 waits nothing). Returns true when HDR was switched off or the display
        /// mode changed, since the screen goes black for a moment then.
        /// </summary>
        public async Task<bool> PrepareCalibration(int waitMilliseconds)
        {
            if (!_isBackup)
            {
                return false;
            }
            _isPrepared = true;
            var service = ZenviVel.PelneZa.PelneZaHelper.Instance;
            bool isChanged = false;
            bool isBlackScreen = false;

            if (_isWcsManagementEnabled)
            {
                isChanged |= await service.SetWscManagementEnabled(false);
            }
            if (_isNightLightEnabled)
            {
                isChanged |= await service.SetNightLightStatus(false);
            }
            if (_isColorFilterEnabled)
            {
                isChanged |= await service.SetColorFilterStatus(false);
            }
            if (_isHDREnabled && await service.SetHDRStatus(_displayModel.DeviceName, false))
            {
                isChanged = true;
                isBlackScreen = true;
            }

            var nativeSetting = _displayModel.GetNativeSetting();
            if (_displaySetting != null && nativeSetting != null
                && (_displaySetting.Width != nativeSetting.Width || _displaySetting.Height != nativeSetting.Height || _displaySetting.DisplayFrequency != nativeSetting.DisplayFrequency))
            {
                _isDisplaySettingChanged = _displayModel.SetDisplaySetting(nativeSetting);
                isChanged |= _isDisplaySettingChanged;
                isBlackScreen |= _isDisplaySettingChanged;
            }

            _logger?.LogInformation("Prepare calibration: changed {Changed}, black screen {BlackScreen}", isChanged, isBlackScreen);
            if (isChanged && waitMilliseconds > 0)
            {
                await Task.Delay(waitMilliseconds);
            }
            return isBlackScreen;
        }

        public async Task RecoverStatus()
        {
            if (!_isBackup)
            {
                return;
            }
            var service = ZenviVel.PelneZa.PelneZaHelper.Instance;

            if (_isPrepared)
            {
                if (_isDisplaySettingChanged)
                {
                    _displayModel.SetDisplaySetting(_displaySetting);
                    _isDisplaySettingChanged = false;
                }
                if (_isHDREnabled)
                {
                    await service.SetHDRStatus(_displayModel.DeviceName, true);
                }
                if (_isColorFilterEnabled)
                {
                    await service.SetColorFilterStatus(true);
                }
                if (_isNightLightEnabled)
                {
                    await service.SetNightLightStatus(true);
                }
                // The profile of a software calibration only takes effect with Windows display
                // calibration on.
                if (_isWcsManagementEnabled || _isSoftwareCalibrated)
                {
                    await service.SetWscManagementEnabled(true);
                }
                _isPrepared = false;
            }

            if (!_isSoftwareCalibrated)
            {
                bool wasEnabled = _isUserDeviceProfileEnabled ?? false;
                if ((WcsHelperExtensions.GetUserDeviceProfile(_displayModel.DeviceName) ?? false) != wasEnabled)
                {
                    await global::PelneZaHelper.WcsHelper.SetUserDeviceProfile(_displayModel.DeviceName, wasEnabled);
                }
            }
            _logger?.LogInformation("Recover status, software calibration kept: {SoftwareCalibrated}", _isSoftwareCalibrated);
        }

        /// <summary>
        /// Records that a software calibration finished and was accepted, so RecoverStatus keeps its
        /// profile in use.
        /// </summary>
        public void SetSoftwareCalibration()
        {
            _isSoftwareCalibrated = true;
        }
    }
}
