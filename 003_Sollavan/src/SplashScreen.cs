using System;
using System.Threading;
using System.Windows.Forms;

namespace Sollavan
{
    /// <summary>
    /// Start-up screen shown on its own UI thread while MainGUI is built. The static members may be
    /// called from any thread, before the screen exists and after it has closed.
    /// </summary>
    public partial class SplashScreen : Form
    {
        private static readonly object SplashLock = new object();
        private static SplashScreen _splashForm;
        private static Thread _splashThread;
        private static string _status = "";
        private static bool _closeRequested;
        /// <summary>
        /// True while the form is on screen and can take Invoke calls.
        /// </summary>
        private static bool _splashVisible;

        public SplashScreen()
        {
            InitializeComponent();
        }

        public static void ShowScreen()
        {
            lock (SplashLock)
            {
                if (_splashThread != null) return;
                _splashThread = new Thread(ShowForm);
                _splashThread.IsBackground = true;
                _splashThread.SetApartmentState(ApartmentState.STA);
                _splashThread.Start();
            }
        }

        private static void ShowForm()
        {
            _splashForm = new SplashScreen();
            Application.Run(_splashForm);
        }

        public static void UpdateStatus(string status)
        {
            lock (SplashLock)
            {
                _status = status;
                if (_splashVisible)
                {
                    _splashForm.BeginInvoke(new Action(_splashForm.ShowStatus));
                }
            }
        }

        public static void CloseScreen()
        {
            lock (SplashLock)
            {
                _closeRequested = true;
                if (_splashVisible)
                {
                    _splashForm.BeginInvoke(new Action(_splashForm.Close));
                }
            }
        }

        private void ShowStatus()
        {
            lock (SplashLock)
            {
                StatusLabel.Text = _status;
            }
        }

        private void SplashScreenShown(object sender, EventArgs e)
        {
            lock (SplashLock)
            {
                _splashVisible = true;
                StatusLabel.Text = _status;
                // A close asked for before the screen came up is carried out now.
                if (_closeRequested) BeginInvoke(new Action(Close));
            }
        }

        private void SplashScreenFormClosed(object sender, FormClosedEventArgs e)
        {
            lock (SplashLock)
            {
                _splashVisible = false;
            }
        }
    }
}
