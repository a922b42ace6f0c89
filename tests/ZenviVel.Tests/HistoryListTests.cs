using Xunit;
using ZenviVel.Models;

namespace ZenviVel.Tests;

public class HistoryListTests
{
    // The history page sorts its list newest first by NameDateString: the yyyyMMddHHmm stamp that
    // ends a history name (a self-calibration report imports as "<preset>_<stamp>"), or the
    // creation time when the name is too short to hold one.
    [Fact]
    public void HistorySortKeyIsTheStampEndingTheNameOrElseTheCreationTime()
    {
        var created = new DateTimeOffset(2024, 1, 2, 3, 4, 0, TimeSpan.Zero);

        Assert.Equal("202403051405", new HistoryModel { HistoryName = "sRGB_202403051405", CreatedDate = created }.NameDateString);
        Assert.Equal("202401020304", new HistoryModel { HistoryName = "User", CreatedDate = created }.NameDateString);
    }
}
