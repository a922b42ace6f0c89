using Xunit;
using ZenviVel.Properties;

namespace ZenviVel.Tests;

public class SettingsTests
{
    // A fresh install: the HDR notice is shown, nothing is agreed or remembered yet, patterns
    // change every 300 ms, and the account region is Global. Every default string must convert
    // to its property type, or the first read throws.
    [Fact]
    public void DefaultsOfAFreshInstall()
    {
        var settings = new Settings();

        Assert.True(settings.HDRReminder);
        Assert.False(settings.PrivacyPolicyAgreement);
        Assert.False(settings.MassDepolyFlag);
        Assert.Equal(300, settings.PatternIntervalTime);
        Assert.Equal(0, settings.AccountRegion);
        Assert.Equal("", settings.LastUseCalibrator);
        Assert.Equal("", settings.Ticket);
        Assert.Equal(DateTime.MinValue, settings.LastCalibrateTime);
    }
}
