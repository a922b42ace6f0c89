/*
 * Main sets up logging to a daily rolling file and to the console, then builds a generic host that
 * can run as a Windows service, with PelneZaHost as its background work. PelneZaHost opens the
 * named pipe and gives each connecting client its own PelneZaServer, whose failures it logs. On
 * Windows each pipe instance is created with an access list that lets signed-in users connect. The
 * host then waits until the service is stopped.
 */
using H.Formatters;
using H.Pipes;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using PelneZaContracts.DataType;
using Serilog;
using System.IO.Pipes;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Security.Principal;

namespace PelneZa
{
    /// <summary>
    /// Starts the service: as a Windows service when the service manager starts it, else as a
    /// console program.
    /// </summary>
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            // The log file sits under the machine-wide application data folder; shared lets
            // several processes write it, and only the last 14 daily files are kept.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Information()
                .WriteTo.File(
                    path: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BRIVERIA", "CalibrationService", "Log_.txt"),
                    rollingInterval: RollingInterval.Day,
                    retainedFileCountLimit: 14,
                    shared: true)
                .WriteTo.Console()
                .CreateLogger();

            var builder = Host.CreateApplicationBuilder(args);
            builder.Services.AddWindowsService(options => options.ServiceName = "CalibrationService");
            // Serilog replaces the default providers, so the host and every class logger write to
            // the sinks set up above.
            builder.Logging.ClearProviders().AddSerilog(dispose: true);
            builder.Services.AddHostedService<PelneZaHost>();
            // RunAsync returns only when the host shuts down.
            await builder.Build().RunAsync();
        }
    }

    /// <summary>
    /// Listens on the service pipe and gives every connection a server of its own.
    /// </summary>
    public class PelneZaHost : BackgroundService
    {
        private readonly ILoggerFactory loggerFactory;
        private readonly ILogger<PelneZaHost> logger;

        public PelneZaHost(ILoggerFactory loggerFactory)
        {
            this.loggerFactory = loggerFactory;
            logger = loggerFactory.CreateLogger<PelneZaHost>();
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            await using var pipeServer = new PipeServer<string>(ProArtConstants.PelneZaPipeName, new NewtonsoftJsonFormatter());
            if (OperatingSystem.IsWindows())
            {
                // On Windows each pipe instance comes from CreateUserPipe, which decides who may
                // connect.
                pipeServer.CreatePipeStreamFunc = CreateUserPipe;
            }
            pipeServer.ClientConnected += (_, e) =>
            {
                logger.LogInformation("Client connected");
                var server = new PelneZaServer(loggerFactory.CreateLogger<PelneZaServer>());
                server.ExceptionOccurred += (_, exception) => logger.LogError(exception, "Request failed");
                // Initialize binds the new server to this connection alone.
                server.Initialize(e.Connection);
            };
            pipeServer.ClientDisconnected += (_, _) => logger.LogInformation("Client disconnected");
            pipeServer.ExceptionOccurred += (_, e) => logger.LogError(e.Exception, "Pipe failed");

            await pipeServer.StartAsync(stoppingToken);
            logger.LogInformation("Listening on {PipeName}", ProArtConstants.PelneZaPipeName);
            try
            {
                // Keeps ExecuteAsync, and with it the pipe server, alive; stopping the service
                // cancels the delay, and the caught exception lets the method return normally.
                await Task.Delay(Timeout.Infinite, stoppingToken);
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// The service runs as LocalSystem; signed-in users, who run the app, may read and write
        /// the pipe.
        /// </summary>
        [SupportedOSPlatform("windows")]
        private static NamedPipeServerStream CreateUserPipe(string pipeName)
        {
            var security = new PipeSecurity();
            // Authenticated users may read and write and LocalSystem gets full control; accounts
            // covered by neither rule get no access.
            security.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null), PipeAccessRights.ReadWrite, AccessControlType.Allow));
            security.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null), PipeAccessRights.FullControl, AccessControlType.Allow));
            // Allowing the maximum number of instances lets several clients stay connected at
            // once; the in and out buffer sizes are passed as 0.
            return NamedPipeServerStreamAcl.Create(pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 0, 0, security);
        }
    }
}
