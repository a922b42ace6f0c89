using Xunit;
using static ZenviVel.Models.DisplaySupportHelper;

namespace ZenviVel.Tests;

/// <summary>
/// The model tables that route the calibration jobs: which models get the uniformity step and the
/// preset-mode page (hardware calibration), how the brightness step of a software calibration
/// runs, and where correlation finds the embedded sensor and whether it adds the UC pass.
/// </summary>
public class CalibrationRoutingTests
{
    [Fact]
    public void HardwareCalibrationOffersUniformityAndPresetsOnlyToListedModels()
    {
        // Names are compared upper-cased.
        Assert.True(IsSupportUniformity("pa32ucx"));
        Assert.False(IsSupportUniformity("PA32DC"));
        Assert.True(IsSupportPresetMode("PA32DC"));
        Assert.False(IsSupportPresetMode("PA32UCX"));
    }

    [Fact]
    public void SoftwareCalibrationBrightnessStepFollowsTheDdcSupportType()
    {
        Assert.Equal(DDCSupportType.BRIVERIA_PASupportDDC, GetCalibrationSupportType("PA32UCE"));
        Assert.Equal(DDCSupportType.BRIVERIA_PAVSeriesSupportDDC, GetCalibrationSupportType("PA27JCV"));
        // A V-series name that is not listed has no DDC; any other name is third party.
        Assert.Equal(DDCSupportType.BRIVERIA_PAVSeriesNonSupportDDC, GetCalibrationSupportType("PA27ACV"));
        Assert.Equal(DDCSupportType.ThirdParty, GetCalibrationSupportType("VG27AQ"));
    }

    [Fact]
    public void CorrelationFindsTheEmbeddedSensorAndSkipsUcOnOled()
    {
        Assert.Equal(EmbeddedSensorPosition.CenterTop, GetEmbeddedSensorSupport("PA32DC"));
        Assert.Equal(EmbeddedSensorPosition.NotSupport, GetEmbeddedSensorSupport("PA32UCX"));
        Assert.Equal(PanelType.OLED, GetPanelType("PA32DC"));
        Assert.Equal(PanelType.LCD, GetPanelType("PA32UCXR"));
    }
}
