using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using H.Formatters;
using H.IpcGenerators;
using H.Pipes;
using Microsoft.Extensions.Logging.Abstractions;
using PelneZa;
using PelneZa.Appointment;
using PelneZaContracts.DataType;
using PelneZaHelper;
using Xunit;

namespace PelneZa.Tests;

/// <summary>
/// The service's own host listening on the service pipe, with the app's client connected to it.
/// </summary>
public sealed class ServiceFixture : IAsyncLifetime
{
    /// <summary>
    /// The host must be listening on the service pipe before the client connects; the tests in the
    /// class share this one host and connection.
    /// </summary>
    private readonly PelneZaHost host = new(NullLoggerFactory.Instance);
    public PipeClient<string> Pipe { get; } = new(ProArtConstants.PelneZaPipeName, formatter: new NewtonsoftJsonFormatter());
    public PelneZaClient Client { get; } = new();

    public async Task InitializeAsync()
    {
        await host.StartAsync(CancellationToken.None);
        Client.Initialize(Pipe);
        // The connect gives up after 10 seconds, so a host that never comes up fails the fixture
        // instead of hanging it.
        await Pipe.ConnectAsync(new CancellationTokenSource(TimeSpan.FromSeconds(10)).Token);
    }

    public async Task DisposeAsync()
    {
        // The client closes first, reversing the start order, so the host stops with no client
        // attached.
        await Pipe.DisposeAsync();
        await host.StopAsync(CancellationToken.None);
    }
}

public class ServiceTests : IClassFixture<ServiceFixture>
{
    private readonly ServiceFixture service;

    public ServiceTests(ServiceFixture service) => this.service = service;

    /// <summary>
    /// Every reply is bounded: a request the service never answers fails with a TimeoutException
    /// after 10 seconds instead of hanging the run.
    /// </summary>
    private static Task<T> Answer<T>(Task<T> call) => call.WaitAsync(TimeSpan.FromSeconds(10));

    [Fact]
    public async Task Ping_AnswersTrue()
    {
        Assert.True(await Answer(service.Client.Ping()));
    }

    [Fact]
    public async Task VerifyService_TakesOnlyAFreshTokenOfTheSharedSecret()
    {
        // Reads the private static field "secret" by reflection, so renaming it or making it an
        // instance field breaks this test.
        var secret = (string)typeof(PelneZaServer).GetField("secret", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        // A token is the Base64 of HMAC-SHA256 over the timestamp's UTF-8 text, keyed with the
        // secret's UTF-8 bytes.
        string Token(string timestamp) => Convert.ToBase64String(HMACSHA256.HashData(Encoding.UTF8.GetBytes(secret), Encoding.UTF8.GetBytes(timestamp)));
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
        // 31 seconds back is expected to fall outside the window the service accepts as fresh.
        var stale = (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 31).ToString();

        Assert.True(await Answer(service.Client.VerifyService(now, Token(now))));
        Assert.False(await Answer(service.Client.VerifyService(stale, Token(stale))));
        // A genuine token signed for a different timestamp than the one sent is refused.
        Assert.False(await Answer(service.Client.VerifyService(now, Token(stale))));
        // A timestamp that does not parse is refused even with a validly signed token.
        Assert.False(await Answer(service.Client.VerifyService("not a time", Token(now))));
    }

    /// <summary>
    /// The Windows jobs fail here, but each one is dispatched and answered, and the connection
    /// keeps serving the next request.
    /// </summary>
    [Fact]
    public async Task EveryRequest_IsAnswered()
    {
        var c = service.Client;
        // Starts a day ahead so the appointment lies in the future.
        var appointment = new AppointmentScheduleData { AppointmentID = "{id}", StartDate = DateTimeOffset.Now.AddDays(1) };
        var calls = new Func<Task<bool>>[]
        {
            () => c.SetHDRStatus(@"\\.\DISPLAY1", true, ProductLine.ProArt),
            () => c.SetColorFilterStatus("S-1-5-21-1", true),
            () => c.GetColorFilterStatus("S-1-5-21-1"),
            () => c.SetNightLightStatus("S-1-5-21-1", true),
            () => c.GetNightLightStatus("S-1-5-21-1"),
            () => c.InstallIccProfile(@"\\.\DISPLAY1", "/tmp/p.icm", ProductLine.ProArt),
            () => c.RemoveIccProfile(@"\\.\DISPLAY1", "p.icm", ProductLine.ProArt),
            () => c.EnableDeviceProfile(@"S-1-5-21-1\Software", true),
            () => c.GetCalibrationManagementState(),
            () => c.SetCalibrationManagementState(true, ProductLine.ProArt),
            () => c.UpsertAppointment(appointment, DateTimeOffset.Now, ProductLine.ProArt),
            () => c.RemoveAppointment("{id}", ProductLine.ProArt),
            () => c.RestartAppWithAdmin(ProductLine.ProArt),
        };
        // Calls run one at a time and their results are ignored; a false answer passes, only a
        // missing answer fails.
        foreach (var call in calls)
        {
            await Answer(call());
        }
        // A ping after the failing jobs shows the connection still serves requests.
        Assert.True(await Answer(c.Ping()));
    }

    [Fact]
    public async Task RequestWithoutProduct_AnswersFalse()
    {
        // A raw pipe bypasses PelneZaClient so a request with a null Product can be sent.
        var pipe = new PipeClient<string>(ProArtConstants.PelneZaPipeName, formatter: new NewtonsoftJsonFormatter());
        var reply = new TaskCompletionSource<string>();
        // Only the first reply counts; later messages are ignored.
        pipe.MessageReceived += (_, e) => reply.TrySetResult(e.Message);
        await pipe.ConnectAsync();
        await pipe.WriteAsync("""{"Product":null,"Name":"RestartAppWithAdmin","Type":0}""");

        var result = JsonSerializer.Deserialize<ReturnMethodResultRequest>(await reply.Task.WaitAsync(TimeSpan.FromSeconds(10)))!;
        Assert.False(result.IsSuccessful);
        // The failure reply does not carry a Boolean result.
        Assert.NotEqual("Boolean", result.ResultType);
        await pipe.DisposeAsync();
    }
}

public class ClientTests
{
    [Fact]
    public async Task UnreadableReply_FailsTheCallAndLeavesTheNextFree()
    {
        // A unique pipe name keeps this server apart from the service pipe and from parallel runs.
        var name = "PelneZaClientTest" + Guid.NewGuid().ToString("N");
        var server = new PipeServer<string>(name, new NewtonsoftJsonFormatter());
        // Every request gets the same unparsable reply.
        server.MessageReceived += async (_, e) => await e.Connection.WriteAsync("not json");
        await server.StartAsync();
        var pipe = new PipeClient<string>(name, formatter: new NewtonsoftJsonFormatter());
        var client = new PelneZaClient();
        client.Initialize(pipe);
        await pipe.ConnectAsync();

        await Assert.ThrowsAnyAsync<JsonException>(() => client.Ping().WaitAsync(TimeSpan.FromSeconds(10)));
        // The second call fails with its own error instead of hanging, so the first failed reply
        // left no call waiting.
        await Assert.ThrowsAnyAsync<JsonException>(() => client.GetCalibrationManagementState().WaitAsync(TimeSpan.FromSeconds(10)));
        await pipe.DisposeAsync();
        await server.DisposeAsync();
    }
}

public class AppointmentDateTests
{
    private static readonly DateTimeOffset Start = new(2025, 5, 2, 19, 0, 0, TimeSpan.Zero); // a Friday

    [Fact]
    public void Single_RunsOnceAtItsStart()
    {
        var once = new AppointmentScheduleData { StartDate = Start, RepeatPolicy = RepeatPolicy.Single };
        Assert.Equal(Start, AppointmentServiceHelper.GetNextAppointmentDate(once, Start.AddDays(-1)));
        // Once its start has passed, a single appointment has no next date.
        Assert.Null(AppointmentServiceHelper.GetNextAppointmentDate(once, Start.AddDays(1)));
    }

    [Fact]
    public void Weekly_KeepsItsIntervalFromTheStartWeek()
    {
        var weekly = new AppointmentScheduleData
        {
            StartDate = Start,
            RepeatPolicy = RepeatPolicy.Week,
            WeeklyRepeat = new WeeklyRepeat { DayOfWeek = DayOfWeek.Monday, WeekInterval = 2 },
        };
        // The Monday of every second week from the start: 5 May has passed, so 19 May.
        var next = AppointmentServiceHelper.GetNextAppointmentDate(weekly, Start.AddDays(4))!.Value;
        // Only the clock reading is compared, not the offset.
        Assert.Equal(new DateTime(2025, 5, 19, 19, 0, 0), next.DateTime);
    }

    [Fact]
    public void Monthly_ClampsTheDayAndPostponesAWeekend()
    {
        var monthly = new AppointmentScheduleData
        {
            StartDate = Start,
            RepeatPolicy = RepeatPolicy.Month,
            MonthlyRepeat = new MonthlyRepeat { Day = 31, MonthInterval = 1 },
        };
        // June has 30 days, so day 31 clamps to 30 June.
        Assert.Equal(new DateTimeOffset(2025, 6, 30, 19, 0, 0, TimeSpan.Zero), AppointmentServiceHelper.GetNextAppointmentDate(monthly, new DateTimeOffset(2025, 6, 1, 0, 0, 0, TimeSpan.Zero)));

        // A day earlier than the start's own falls in the next month, also when looked up before the start.
        monthly.MonthlyRepeat.Day = 1;
        // The start is 2 May, so day 1 first falls on 1 June, even looked up on 22 April.
        Assert.Equal(new DateTimeOffset(2025, 6, 1, 19, 0, 0, TimeSpan.Zero), AppointmentServiceHelper.GetNextAppointmentDate(monthly, Start.AddDays(-10)));

        monthly.MonthlyRepeat.Day = 31;
        monthly.PostoneToNextWorkingDay = true;
        // 31 May 2025 is a Saturday.
        Assert.Equal(new DateTimeOffset(2025, 6, 2, 19, 0, 0, TimeSpan.Zero), AppointmentServiceHelper.GetNextAppointmentDate(monthly, Start));
    }
}

public class NightLightTests
{
    [Fact]
    public void Blob_SwitchesOnAndOff()
    {
        var off = new byte[41];
        off[10] = 0xFF;
        var on = ZenviVel.Utilities.NightLightHelper.setNightightStatus(off, true);
        Assert.Equal(43, on.Length);
        Assert.True(ZenviVel.Utilities.NightLightHelper.checkNightLightStatus(on));
        Assert.Equal(new byte[] { 0x00, 0x01 }, on[10..12]); // the time mark is counted up

        var offAgain = ZenviVel.Utilities.NightLightHelper.setNightightStatus(on, false);
        Assert.Equal(41, offAgain.Length);
        Assert.False(ZenviVel.Utilities.NightLightHelper.checkNightLightStatus(offAgain));
        // Switching off a blob that is already off returns the same array, not a copy.
        Assert.Same(offAgain, ZenviVel.Utilities.NightLightHelper.setNightightStatus(offAgain, false));
    }
}

public class AgentTests
{
    [Theory]
    [InlineData("secret")]
    [InlineData("secret", "-w")]
    [InlineData("secret", "-x", "1")]
    [InlineData("secret", "-h", @"\\.\DISPLAY1")]
    [InlineData("secret", "-r", "Tablet")]
    public void UnknownOrIncompleteSwitches_ExitWith2(params string[] args)
    {
        // Exit code 2 marks an unknown switch or one missing its arguments, as with "-h" given a
        // display but no value.
        Assert.Equal(2, PelneZaHelper.Program.Main(args));
    }

    [Theory]
    [InlineData("secret", "-h", @"\\.\DISPLAY1", "1")]
    [InlineData("secret", "-i", @"\\.\DISPLAY1", "/tmp/p.icm")]
    [InlineData("secret", "-u", @"\\.\DISPLAY1", "p.icm")]
    [InlineData("secret", "-w", "0")]
    public void KnownSwitches_RunTheirAction(params string[] args)
    {
        // Off Windows the action itself fails (1); the switch was understood.
        Assert.NotEqual(2, PelneZaHelper.Program.Main(args));
    }
}
