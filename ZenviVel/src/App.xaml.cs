/*
 * Runs the WPF application's lifetime. The constructor hooks crash logging, builds a daily-rolling
 * Serilog logger, moves the working directory and builds the dependency-injection host. OnStartup
 * starts that host, applies the mass-deploy account config, merges themes, shows the agent window
 * and handles launch arguments. Active parses command-line switches from the first launch and from
 * later calls, and can open the main window or reminder dialogs. Display changes are diffed
 * against the last set of supported monitors and published through the message center, which also
 * carries page requests and display-handling toggles back here.
 */
using DotNetMonitorInfoCLR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Newtonsoft.Json;
using ZenviVel.MessageBroker;
using ZenviVel.Models;
using ZenviVel.ProArtAgentApp;
using ZenviVel.ZenviVelApp;
using ZenviVel.ProArtScheduler;
using ZenviVel.PelneZa;
using ZenviVel.UserCenter;
using ZenviVel.Utilities;
using ZenviVel.ViewModel;
using PelneZaContracts.DataType;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Json;
using Serilog.Sinks.File;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Threading;

namespace ZenviVel;

using PelneZaHelper = ZenviVel.PelneZa.PelneZaHelper;

/// <summary>
/// App.xaml 的互動邏輯
/// </summary>
public partial class App : Application
{
    #region Properties

    /// <summary>
    /// Set once in the constructor; every service lookup in this class goes through it, including
    /// the one on the reminder-dialog thread.
    /// </summary>
    public static IHost Host { get; private set; }

    /// <summary>
    /// Supported displays found by the previous detection; DectectMonitor diffs the new scan
    /// against it and then replaces it.
    /// </summary>
    private List<IDisplayModel> _displayList = new List<IDisplayModel>();
    /// <summary>
    /// When false, display-setting events neither show the filter nor re-detect. It is changed only
    /// by an EventHandlerControlMessage with the DisplaySettingChanged trigger.
    /// </summary>
    private bool _isEnableDisplayChanged = true;
    #endregion

    #region Fields
    private static readonly string DebugLogPath = Path.Combine(FileHelper.AppLogPath, "DebugLog_.txt");
    private static readonly string LogPath = Path.Combine(FileHelper.AppLogPath, "Log_.txt");
    private static readonly string DBPath = Path.Combine(FileHelper.AppLogPath, "datas.db");

    /// <summary>
    /// The cached main window, or null when none is open. Its Closed handler resets it to null, so
    /// the next request builds a new window.
    /// </summary>
    private ZenviVelMainWindow? proArtApp = null;

    #endregion

    public App()
    {
        DispatcherUnhandledException += Current_DispatcherUnhandledException;
        AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        // Runs before the logger is built, because the log file path lies under
        // FileHelper.AppLogPath.
        FileHelper.InitialFolder();

        // The file sink starts a new file each day, with a date stamp inserted before .txt in
        // LogPath. It keeps the newest 14 files and opens them shared so several processes can
        // write. The console uses the same formatter.
        Log.Logger = new LoggerConfiguration()
            .MinimumLevel.Debug()
            .Enrich.FromLogContext()
            .WriteTo.File(
                formatter: new EncrpyFormatter(isEncryption: true),
                path: LogPath,
                rollingInterval: RollingInterval.Day,
                retainedFileCountLimit: 14,
                shared: true)
            .WriteTo.Console(
                formatter: new EncrpyFormatter(isEncryption: true))
            .CreateLogger();


        Log.Logger.Information("Application Version: {Version}", Assembly.GetExecutingAssembly()?.GetName()?.Version?.ToString(3));
        Log.Logger.Information("Current Working Directory: {Directory}", Environment.CurrentDirectory);

        string dir = AppContext.BaseDirectory;
        // Relative file paths now resolve against the executable's folder, however the process was
        // launched.
        Environment.CurrentDirectory = dir;

        Log.Logger.Information("Update Working Directory: {Directory}", Environment.CurrentDirectory);

        // Create the host builder
        Host = Microsoft.Extensions.Hosting.Host.CreateDefaultBuilder()
           .ConfigureServices((context, services) => { ConfigureServices(services); })
           .Build();

        // The start event and the privilege log line are sent only when the assembly reports a
        // version.
        Version? version = Assembly.GetExecutingAssembly().GetName().Version;

        if (version != null)
        {
            AppEventManager.Instance.SendAppStartEvent();
            Log.Logger.Information("Start Application Version: {Version}", version);
            Log.Logger.Information("Administrator Privilege : {PrivilegeStatus}", AdminHelper.IsRunAsAdministrator());
        }
    }

    #region Unhandled Exceptions

    private static void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        // Marking the exception handled keeps the application running after a UI-thread exception;
        // it is only logged.
        e.Handled = true;
        Log.Logger.Error(e.Exception, "DispatcherUnhandledException");
    }

    private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        Log.Logger.Error((Exception)e.ExceptionObject, "UnhandledException");
        // Flushes buffered log events, because the process normally ends after an unhandled non-UI
        // exception.
        Log.CloseAndFlush();
    }
    #endregion

    #region Startup
    /// <summary>
    /// This method is async void, so its awaited steps run in order on the UI thread. An exception
    /// thrown after an await surfaces through the dispatcher handler.
    /// </summary>
    protected override async void OnStartup(StartupEventArgs e)
    {
        // Start the host
        if (Host == null)
        {
            Log.Logger.Error("Host is null");
            return;
        }

        // The host starts, PelneZaHelper initializes and the account config is applied before any
        // window is created.
        await Host.StartAsync();
        await PelneZaHelper.Instance.Initialize();
        await InitialMassDepolyConfig();

        // Create resource
        ResourceDictionary myResourceDictionary = new ResourceDictionary();
        // This dictionary is merged after the color and control dictionaries, so its keys override
        // same-named keys in them; later merged dictionaries take precedence.
        myResourceDictionary.Source = new Uri("Theme/ProArtTheme.xaml", UriKind.Relative);

        Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("Theme/ProArt/ColorsDark.xaml", UriKind.Relative) });
        Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("Theme/Controls/Texts.xaml", UriKind.Relative) });
        Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("Theme/Controls/Indicators.xaml", UriKind.Relative) });
        Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("Theme/Controls/Buttons.xaml", UriKind.Relative) });
        Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("Theme/Controls/ScrollBar.xaml", UriKind.Relative) });
        Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("Theme/Controls/DropDown.xaml", UriKind.Relative) });
        Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("Theme/Controls/TabControls.xaml", UriKind.Relative) });
        Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("Theme/Controls/ListViews.xaml", UriKind.Relative) });
        Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("Theme/Controls/Calendar.xaml", UriKind.Relative) });
        Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("Theme/Controls/Sliders.xaml", UriKind.Relative) });

        Application.Current.Resources.MergedDictionaries.Add(myResourceDictionary);
        // Runs after every dictionary is merged, so the freezing pass sees the full resource set.
        ResourceFreezer.FreezeAllStylesAndResources(Resources);

        // Subscribed before the first detection so later changes are caught. The first
        // DectectMonitor call starts from an empty _displayList, so it reports every supported
        // display as added.
        Microsoft.Win32.SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
        DectectMonitor();

        // Call the base OnStartup method
        base.OnStartup(e);

        // Start Agent
        AgentWindow agent = Host.Services.GetRequiredService<AgentWindow>();
        // AgentWindow is registered as a singleton, so later resolves return this same instance.
        agent.Show();

        // Handles the launch arguments; unless /s is given, this opens the main window.
        Active(e.Args);

        IProArtMessageCenter MessageCenter = Host.Services.GetRequiredService<IProArtMessageCenter>();
        // Page requests and trigger toggles are subscribed only after the first Active call has
        // run.
        MessageCenter.Subscribe<ZenviVelPageMessage>(RequestProArtApp, skipPreviousMessage: true);
        MessageCenter.Subscribe<EventHandlerControlMessage>(HandleEventTrigger, skipPreviousMessage: true);
        // The initial status marks the service offline, and only after that does PelneZaHelper
        // receive the message center.
        MessageCenter.Publish(this, new PelneZaStatus() { IsServiceOnline = false });

        PelneZaHelper.Instance.MessageCenter = MessageCenter;
    }
    private void HandleEventTrigger(ZenviVel.MessageBroker.ProArtMessage<EventHandlerControlMessage> message)
    {

        // Only the DisplaySettingChanged trigger is acted on; other triggers are ignored.
        if (message.Message.Trigger == EventHandlerControlMessage.EventTrigger.DisplaySettingChanged)
        {
            _isEnableDisplayChanged = message.Message.IsEnable;
        }
    }

    private void RequestProArtApp(ZenviVel.MessageBroker.ProArtMessage<ZenviVelPageMessage> message)
    {
        // The work runs on the UI thread. There the main window is created or brought forward,
        // then told which page to show for the serial number.
        Dispatcher.Invoke(() =>
        {
            Log.Logger.Information("RequestProArtApp: {SerialNumber} : {SetPage}", message.Message.SerialNumber, message.Message.SetPage);
            ShowMainWindow();
            if (proArtApp != null)
            {
                proArtApp.HandleRequestPage(message.Message.SerialNumber, message.Message.SetPage);
            }
        });
    }

    public void Active(ICollection<string> commandLine)
    {
        // Set by /s; when true, the main window is not shown.
        bool isSlient = false;
        // Reset on every call, before the null check. An activation without /i therefore returns
        // the interval to 300.
        AppConfigHelper.PatternIntervalTime = 300;

        if (commandLine == null)
            return;

        StringBuilder joinedLines = new StringBuilder();
        foreach (var line in commandLine)
        {
            joinedLines.Append(line + " ");
        }
        Log.Information("Active with command line: {0}", joinedLines);

        // Switches are read in order, and a value switch consumes the next token. Example: /r 42
        // /i 500 opens a reminder for 42 with isLastReminder false, sets the interval to 500 and,
        // with no /s, shows the main window. A value switch given as the last token, unknown
        // tokens and a non-numeric /i value are ignored.
        using (var enumerator = commandLine.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                switch (enumerator.Current)
                {
                    case @"/s":
                        isSlient = true;
                        break;

                    case @"/r":
                        {
                            if (enumerator.MoveNext())
                            {
                                string val = enumerator.Current;
                                ShowReminderDialog(val, false);
                            }
                            break;
                        }
                    // Same as /r, but the dialog is marked as the last reminder.
                    case @"/a":
                        {
                            if (enumerator.MoveNext())
                            {
                                string val = enumerator.Current;
                                ShowReminderDialog(val, true);
                            }
                            break;
                        }
                    case @"/i":
                        {
                            if (enumerator.MoveNext())
                            {
                                int val = 0;
                                if (int.TryParse(enumerator.Current, out val))
                                {
                                    AppConfigHelper.PatternIntervalTime = val;
                                }
                            }
                            break;
                        }
                }
            }
        }

        Log.Information("IsSlient: {0}", isSlient);
        if (!isSlient)
        {

            try
            {
                Log.Information("Try to show main ui.");

                // A failure is logged both inside the dispatcher call and around it, so a
                // main-window error does not escape Active.
                Dispatcher.Invoke(() =>
                {
                    try
                    {
                        ShowMainWindow();
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "Show main ui failed.");
                    }
                });
            }
            catch (Exception e)
            {
                Log.Error(e, "Show main ui failed.");
            }
        }
    }
    #endregion

    #region Create and configure service

    /// <summary>
    /// Register services
    /// </summary>
    /// <param name="services"></param>
    private static void ConfigureServices(IServiceCollection services)
    {
        // Registers code-page encodings so Encoding.GetEncoding can return legacy code pages on
        // .NET; this runs when the host is built.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        // register services
        services.AddTransient<ZenviVelMainWindow>();
        services.AddSingleton<BriveriaUser>();

        // AgentWindow, the message center and BriveriaUser are singletons. The main window is
        // transient, so each resolve builds a new window.
        services.AddSingleton<AgentWindow>();
        services.AddSingleton<IProArtMessageCenter, ProArtMessageCenter>();

        // With dispose: true, the logging provider disposes the Serilog logger when the host's
        // services are disposed.
        services.AddLogging(builder => builder.AddSerilog(dispose: true));
    }
    #endregion

    #region Exit
    protected override async void OnExit(ExitEventArgs e)
    {
        // The host is stopped before WPF's own exit handling runs.
        await Host.StopAsync();
        base.OnExit(e);
    }
    #endregion

    #region Dectect monitor
    /// <summary>
    /// Shows the filter on the open main window at once, then waits 4000 ms and re-detects, and
    /// that detection hides the filter again. Each event schedules its own detection.
    /// </summary>
    private async void SystemEvents_DisplaySettingsChanged(object? sender, EventArgs e)
    {

        if (_isEnableDisplayChanged)
        {
            if (proArtApp != null)
            {
                proArtApp.ShowDisplayChangedFilter(true);
            }
        }

        if (_isEnableDisplayChanged)
        {
            await Task.Delay(4000);
            DectectMonitor();
        }

    }

    private void DectectMonitor()
    {
        List<MonitorInfo> displayList = MonitorInfo.GetAllMonitor();
        List<IDisplayModel> currentList = new List<IDisplayModel>();


        foreach (MonitorInfo info in displayList)
        {
            DisplaySetting settings = info.GetCurrentSetting();
            Log.Information("Detect {ModelName} - {SerialNumber} via {CableSource} [{DeviceName}]",
               info.GetModelName(), info.GetSerialNumber(), info.GetCableSource(), info.GetDeviceName());
            Log.Information("{ModelName} at {X},{Y}",
                info.GetModelName(), settings.Left, settings.Top);

            // Monitors whose model maps to NonSupport are left out and never appear in the added
            // or removed sets.
            if (!DisplaySupportHelper.IsSupportZenviVel(info.GetModelName()).Equals(ProductLine.NonSupport))
            {
                // Only supported monitors get a DisplayModel. Identity across scans is the
                // SerialNumber and ModelName pair, not the object.
                currentList.Add(new DisplayModel(info, Log.Logger));
            }
        }

        // The copies are trimmed while the originals stay intact. Each match removes one entry, so
        // cloneList ends with previous displays that are now missing and cloneCurrentList ends
        // with current displays not seen before. Example: previous {A#1, B#2} and current {B#2,
        // C#3} leave cloneList {A#1} and cloneCurrentList {C#3}.
        List<IDisplayModel> cloneList = new List<IDisplayModel>(_displayList);
        List<IDisplayModel> cloneCurrentList = new List<IDisplayModel>(currentList);

        // Find Add device
        foreach (IDisplayModel info in currentList)
        {
            for (int index = 0; index < cloneList.Count; index++)
            {
                if (info.SerialNumber.Equals(cloneList[index].SerialNumber) && info.ModelName.Equals(cloneList[index].ModelName))
                {
                    cloneList.RemoveAt(index);
                    break;
                }
            }
        }

        // Find Remove device
        foreach (IDisplayModel info in _displayList)
        {
            for (int index = 0; index < cloneCurrentList.Count; index++)
            {
                if (info.SerialNumber.Equals(cloneCurrentList[index].SerialNumber) && info.ModelName.Equals(cloneCurrentList[index].ModelName))
                {
                    // Stopping at the first match counts duplicates one for one. Two identical
                    // current entries against one previous entry leave one of them in
                    // cloneCurrentList.
                    cloneCurrentList.RemoveAt(index);
                    break;
                }
            }
        }

        // The new scan becomes the baseline before subscribers hear of the change.
        _displayList = currentList;

        if (proArtApp != null)
        {
            // Hides the filter that the display-settings handler showed.
            proArtApp.ShowDisplayChangedFilter(false);
        }

        if (Host != null)
        {
            IProArtMessageCenter messageCenter = Host.Services.GetRequiredService<IProArtMessageCenter>();
            // Passes the full current list, then the unmatched current entries, then the unmatched
            // previous entries, in that order.
            messageCenter.Publish(this, new DisplayChangedMessage(currentList, cloneCurrentList, cloneList));
        }

    }

    #endregion

    #region Show panel

    public void ShowMainWindow()
    {
        if (proArtApp != null)
        {
            proArtApp.Activate();
            proArtApp.Show();

            // Show and Activate leave a minimized window minimized, so the state is set back to
            // Normal here.
            if (proArtApp.WindowState == WindowState.Minimized)
            {
                proArtApp.WindowState = WindowState.Normal;
            }
        }
        else
        {
            try
            {
                // A resolve failure is caught below and logged, and proArtApp is not assigned.
                proArtApp = Host.Services.GetRequiredService<ZenviVelMainWindow>();
                // Clearing the field on close makes the next call resolve a fresh transient window
                // instead of reusing a closed one.
                proArtApp.Closed += (sender, e) => proArtApp = null;
                proArtApp.Show();
                proArtApp.Activate();
                Log.Information("New main UI window created and shown successfully.");
            }
            catch (Exception e)
            {
                Log.Error(e, "Show main ui failed.");
            }
        }
    }
    #endregion

    #region Dialog

    /// <summary>
    /// Shows the reminder with specified appoitment id.
    /// </summary>
    /// <param name="appoId">The appointment identifier.</param>
    private static void ShowReminderDialog(string appoId, bool isLastReminder)
    {
        // Each dialog gets its own thread and dispatcher loop, so it runs apart from the main UI
        // thread. WPF requires that thread to be STA.
        var thread = new Thread(() =>
        {
            var dialog = new AppointmentSchedulerWindow(appoId, isLastReminder, Host.Services.GetRequiredService<ILogger<AppointmentSchedulerWindow>>(), Host.Services.GetRequiredService<IProArtMessageCenter>());
            dialog.Show();
            Dispatcher.Run(); // 啟動 STA 的 Dispatcher 事件迴圈
        });

        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
    }
    #endregion

    #region Private Function
    /// <summary>
    /// Syncs the account settings with the mass-deploy config file on every start.
    /// </summary>
    private static async Task InitialMassDepolyConfig()
    {
        if (System.IO.File.Exists(FileHelper.ConfigFilePath))
        {
            // Massdeploy
            try
            {
                var config = await System.IO.File.ReadAllTextAsync(FileHelper.ConfigFilePath, Encoding.UTF8);
                // A document that deserializes to null leaves every setting as it was.
                AccountConfig? accountConfig = JsonConvert.DeserializeObject<AccountConfig>(config);
                if (accountConfig != null)
                {
                    AppConfigHelper.AccountRegion = AccountRegion.Global;
                    AppConfigHelper.CusID = accountConfig.CusId;
                    AppConfigHelper.Email = accountConfig.Email;
                    // The e-mail also becomes the user name. The ticket and tokens are cleared,
                    // and the privacy agreement is marked as accepted.
                    AppConfigHelper.UserName = accountConfig.Email;
                    AppConfigHelper.Ticket = string.Empty;
                    AppConfigHelper.PrivacyPolicyAgreement = true;
                    AppConfigHelper.IdToken = string.Empty;
                    AppConfigHelper.RefreshToken = string.Empty;
                    AppConfigHelper.MassDepolyFlag = true;
                }
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "Read account config failed");
                // Any read or parse failure resets the account settings and clears MassDepolyFlag.
                AppConfigHelper.AccountRegion = AccountRegion.Global;
                AppConfigHelper.CusID = string.Empty;
                AppConfigHelper.Email = string.Empty;
                AppConfigHelper.UserName = string.Empty;
                AppConfigHelper.Ticket = string.Empty;
                AppConfigHelper.PrivacyPolicyAgreement = false;
                AppConfigHelper.IdToken = string.Empty;
                AppConfigHelper.RefreshToken = string.Empty;
                AppConfigHelper.MassDepolyFlag = false;
            }
        }
        else
        {
            // Clear user config
            if (AppConfigHelper.MassDepolyFlag == true)
            {
                // User data is cleared only when the previous run came from mass deploy. Without
                // the file, a normally signed-in account is kept.
                AppConfigHelper.CusID = string.Empty;
                AppConfigHelper.Email = string.Empty;
                AppConfigHelper.UserName = string.Empty;
                AppConfigHelper.Ticket = string.Empty;
                AppConfigHelper.PrivacyPolicyAgreement = false;
                AppConfigHelper.IdToken = string.Empty;
                AppConfigHelper.RefreshToken = string.Empty;
            }

            AppConfigHelper.AccountRegion = AccountRegion.Global;
            // Without the file the flag is always cleared, so a later start without the file
            // leaves the account alone.
            AppConfigHelper.MassDepolyFlag = false;
        }
    }
    #endregion
}
