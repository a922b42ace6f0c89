/*
 * Keeps one running instance through a named global mutex. The first process starts a named-pipe
 * server and runs App. Any later process connects to that pipe, sends its command-line arguments
 * and exits, and the server hands them to App.Active on the UI dispatcher.
 */
using H.Pipes;
using System.Windows;
using System.Windows.Threading;

namespace ZenviVel;

public class EntryPoint
{
    private static PipeServer<string[]> _pipeServer;

    [STAThread]
    public static void Main(string[] args)
    {
        try
        {
            // Requested with initial ownership; the first process holds it until app.Run returns
            // and the using block disposes it.
            using (var mutex = new Mutex(true, "Global\\ZenviVelSingleInstance", out bool createdNew))
            {
                if (createdNew)
                {
                    // 啟動主執行個體的管道服務
                    StartIpcServer("ZenviVelPipe");

                    // 啟動應用程式
                    var app = new App();
                    app.Run();
                }
                else
                {
                    // 將命令行參數傳遞給主執行個體
                    try
                    {
                        var client = new PipeClient<string[]>("ZenviVelPipe");
                        client.ConnectAsync().Wait();
                        // Connect and write are waited on synchronously, so the arguments are sent
                        // before this process ends; any failure shows a message box.
                        client.WriteAsync(args).Wait();
                        client.DisconnectAsync().Wait();
                        client.DisposeAsync();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("無法與主執行個體通訊: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message ?? "", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private static void StartIpcServer(string pipeName)
    {
        // Kept in a static field so the server stays referenced for the life of the process.
        _pipeServer = new PipeServer<string[]>(pipeName);
        _pipeServer.MessageReceived += (s, e) =>
        {
            // Active is invoked through the UI dispatcher because it may show windows.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // 將命令行參數傳遞給主執行個體
                if (Application.Current is App app)
                {
                    app.Active(e.Message);
                }
            });
        };
        _pipeServer.StartAsync();
    }
}
