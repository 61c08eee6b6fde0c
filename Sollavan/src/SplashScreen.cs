using System;
using System.Threading;
using System.Windows.Forms;

namespace Sollavan
{
  /// <summary>
  /// Start-up screen shown on its own UI thread while MainGUI is built. The static members are
  /// called from the main thread; before the screen is up and after it has closed they do nothing.
  /// </summary>
  public partial class SplashScreen : Form
  {
    private static Thread _splashThread;
    private static volatile SplashScreen _splashForm;
    private static readonly ManualResetEvent SplashShown = new ManualResetEvent(false);

    public SplashScreen()
    {
      InitializeComponent();
    }

    public static void ShowScreen()
    {
      if (_splashThread != null) return;
      // Mono's WindowsFormsSynchronizationContext posts through one control made on the thread that first uses
      // the class: made here, what is posted (player events, BackgroundWorker) runs on the main thread.
      SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
      _splashThread = new Thread(() => Application.Run(new SplashScreen()));
      _splashThread.IsBackground = true;
      _splashThread.SetApartmentState(ApartmentState.STA);
      _splashThread.Start();
      // The caller builds its forms only once the screen is drawn, and the status is drawn while
      // the caller waits in Invoke: GDI+ under Mono (libgdiplus) can't lay out text on two
      // threads at once.
      SplashShown.WaitOne();
    }

    public static void UpdateStatus(string status)
    {
      SplashScreen splash = _splashForm;
      if (splash != null) splash.Invoke(new Action(() => splash.ShowStatus(status)));
    }

    public static void CloseScreen()
    {
      SplashScreen splash = _splashForm;
      _splashForm = null;
      if (splash != null) splash.Invoke(new Action(splash.Close));
    }

    private void ShowStatus(string status)
    {
      StatusLabel.Text = status;
      StatusLabel.Refresh();
    }

    private void SplashScreenShown(object sender, EventArgs e)
    {
      Refresh();
      _splashForm = this;
      SplashShown.Set();
    }

    private void SplashScreenFormClosed(object sender, FormClosedEventArgs e)
    {
      _splashForm = null;
    }
  }
}
