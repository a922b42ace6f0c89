using Microsoft.VisualBasic.ApplicationServices;
using System.Collections.ObjectModel;

namespace ZenviVel
{
    /// <summary>
    /// Single-instance handling based on the Visual Basic application framework, with the second
    /// launch's command line forwarded to the running App.
    /// </summary>
    public class SingleInstanceManager : WindowsFormsApplicationBase
    {
        private App? _application;

        public SingleInstanceManager()
        {
            IsSingleInstance = true;
        }

        protected override bool OnStartup(StartupEventArgs eventArgs)
        {
            _application = new App();
            _application.Run();
            // Returning false tells the framework not to start its own message loop, since App.Run
            // has already run and returned.
            return false;
        }

        /// <summary>
        /// Runs in the first instance when another launch is attempted; the arguments come from the
        /// new process.
        /// </summary>
        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);
            ReadOnlyCollection<string> cmd = eventArgs.CommandLine;

            // grab the shared data object and call the show window 
            // method to bring this window to front and show
            if (_application != null) { _application.Active(cmd); }
        }
    }
}
