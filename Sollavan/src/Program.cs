/*
 * Starts the application as a single instance, reads an optional debug switch, starts App Center
 * analytics and crash reporting, then runs MainGUI behind a splash screen. Uncaught exceptions
 * from the UI thread, other threads and startup are reported and end the process with exit code 1,
 * except one startup failure that shows a dependency notice instead.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using APICommon.Common;
using Core;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using System.Net.Sockets;
using Exception = System.Exception;


namespace Sollavan
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] arguments)
        {
            bool hasMutex;
            // hasMutex is true only when this call created the named mutex, so a second copy gets
            // false, warns without an owner form and returns before anything else starts.
            Mutex m = new Mutex(true, "Sollavan", out hasMutex);
            if (!hasMutex){
                GUIHelper.ShowUnboundMessage("Sollavan problem", "Sollavan is already running",
                    MessageType.Exclamation, MessageButtons.Ok);
                return;
            }

            bool debugMode = false;
            // Only the first argument is checked, case-insensitively, so "Debug" or "DEBUG" also
            // enables debug mode.
            if (arguments.Length > 0 && arguments[0].ToLower().Equals("debug")){
                debugMode = true;
            }
            // The StandInRoot setting (absent by default) sends the requests for the outside hosts to a stand-in.
            APICommon.ApiUtils.SetStandInRoot(System.Configuration.ConfigurationManager.AppSettings["StandInRoot"]);

             // Start Microsoft App Center
            AppCenter.Start("YOUR_APPCENTER_APP_SECRET",
                           typeof(Analytics), typeof(Crashes));
            // Add Microsoft App Center exception handling
            Application.ThreadException += new ThreadExceptionEventHandler(ApplicationThreadException);
            // Covers exceptions escaping threads other than the UI thread.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler((sender, args) =>
            {
                HandleUncaughtException((Exception)args.ExceptionObject);
                System.Environment.Exit(1);
            });            
            try{
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                SplashScreen.ShowScreen();
                // Blocks until the main form closes; under default WinForms handling, exceptions
                // in its message loop go to ApplicationThreadException, so this catch mostly sees
                // failures such as those in the MainGUI constructor.
                Application.Run(new MainGUI(debugMode));
            }catch (Exception exception){
                SplashScreen.CloseScreen();
                // This case ends Main normally, without a crash report or exit code 1.
                if (exception.Message.Contains("0x80040154")){
                    GUIHelper.ShowMessage("Sollavan is missing a dependency",
                        "The most common reason for this is that Windows Media Player is not installed or may be corrupt.\n\n" +
                        "At this time Sollavan on Windows needs Windows Media Player to be installed so please install Windows Media Player if you wish to use Sollavan.\n\n" +
                        "However, if Windows Media Player is installed and working correctly then please contact support@helpdesk.example and quote this error:\n\n" +
                        ErrorHandler.ExtractExceptionInfo(exception, false) + "]",
                        MessageType.Error, MessageButtons.Ok);
                }else{
                    HandleUncaughtException(exception);
                    System.Environment.Exit(1);
                }
            }
            // Keeps the Mutex reachable until Main returns, so garbage collection cannot release
            // it mid-run and let a second copy start.
            GC.KeepAlive(m);
        }

        private static void ApplicationThreadException(object sender, ThreadExceptionEventArgs e)
        {
            HandleUncaughtException(e.Exception);
            System.Environment.Exit(1);
        }

        /// <summary>
        /// Only reports; each caller ends the process itself.
        /// </summary>
        private static void HandleUncaughtException(Exception uncaughtException){
            Crashes.TrackError(uncaughtException);
        }
    }
}
