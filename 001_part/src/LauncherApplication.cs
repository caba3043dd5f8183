using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using TeachDesktop.Core.Layout;
using TeachDesktop.Core.Runtime;
using TeachDesktop.Core.Settings;
using TeachDesktop.Core.Shortcuts;
using 破解会导致电脑无限重启;

/// <summary>
/// The program: the launcher window, the tray icon with its popup and the web window.
/// </summary>
public sealed class LauncherApplication
{
    private readonly System.Windows.Application application;

    private readonly string settingsPath = DataFolder.PathOf("settings.json");

    private readonly DesktopSettings settings;

    private readonly RadialLauncherWindow launcherWindow;

    private readonly NotifyIcon trayIcon;

    private WebHostWindow webHostWindow;

    private ToastWindow toastWindow;

    private ScrollToast scrollToast;

    private OverlayWindow overlayWindow;

    private InfoPopup infoPopup;

    public LauncherApplication(System.Windows.Application application)
    {
        this.application = application;
        settings = SettingsDocument.Load(settingsPath);
        launcherWindow = new RadialLauncherWindow(LauncherMenuPolicy.BuildVisibleShortcuts(settings.Shortcuts), OpenShortcut);
        application.MainWindow = launcherWindow;
        if (!new LauncherSettings().zl())
        {
            launcherWindow.Show();
        }

        trayIcon = new NotifyIcon { Icon = CreateTrayIcon(), Visible = true };
        trayIcon.Click += (sender, e) => new LauncherPopup(this).PositionNearCursor();
        CookieClient.LoadSettingsAsync().ContinueWith(task => Logger.nk("Loading the account failed.", task.Exception), TaskContinuationOptions.OnlyOnFaulted);
    }

    [STAThread]
    public static void Main()
    {
        // The program lives in the tray, so it ends only when told to.
        var application = new System.Windows.Application { ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown };
        new LauncherApplication(application);
        application.Run();
    }

    /// <summary>
    /// Shows and activates the launcher window.
    /// </summary>
    public void ajf()
    {
        launcherWindow.Show();
        launcherWindow.WindowState = System.Windows.WindowState.Normal;
        launcherWindow.Activate();
    }

    /// <summary>
    /// Opens the platform in the web window.
    /// </summary>
    public void ajg()
    {
        OpenWebPage(settings.PlatformOrigin, null);
    }

    /// <summary>
    /// Opens settings.json with the shell.
    /// </summary>
    public void ajl()
    {
        OpenWithShell(settingsPath);
    }

    /// <summary>
    /// Shows the program's version.
    /// </summary>
    public void ajj()
    {
        GetInfoPopup().ShowDetails(DesktopVersionInfo.GetCurrentVersion(), null, null);
    }

    /// <summary>
    /// Ends the program.
    /// </summary>
    public void ajk()
    {
        webHostWindow?.CloseForExit();
        toastWindow?.ForceClose();
        scrollToast?.ForceClose();
        overlayWindow?.ForceClose();
        infoPopup?.ForceClose();
        trayIcon.Visible = false;
        trayIcon.Dispose();
        application.Shutdown();
    }

    private void OpenShortcut(ShortcutDefinition shortcut)
    {
        if (shortcut.Kind == ShortcutKind.Web && shortcut.TargetType == ShortcutTargetType.Embedded)
        {
            OpenWebPage(shortcut.Target, shortcut.Label);
        }
        else if (shortcut.Target == LauncherMenuPolicy.SettingsShortcut.Target)
        {
            ajl();
        }
        else
        {
            OpenWithShell(shortcut.Target);
        }
    }

    /// <summary>
    /// Shows the page in the one web window, placed on the screen under the cursor.
    /// </summary>
    private void OpenWebPage(string url, string title)
    {
        if (webHostWindow == null)
        {
            webHostWindow = new WebHostWindow();
        }

        var area = Screen.FromPoint(Cursor.Position).WorkingArea;
        webHostWindow.ApplyScreenPlacement(new ScreenWorkArea(area.Left, area.Top, area.Width, area.Height));
        webHostWindow.ShowPage(url, title);
        webHostWindow.Show();
        webHostWindow.Activate();
    }

    private static void OpenWithShell(string target)
    {
        try
        {
            Process.Start(new ProcessStartInfo(target) { UseShellExecute = true });
        }
        catch (Exception ex) when (ex is Win32Exception || ex is InvalidOperationException)
        {
            Logger.nk("Opening " + target + " failed.", ex);
        }
    }

    /// <summary>
    /// The tray icon's art is not part of this source: a plain grey square stands in for it.
    /// </summary>
    private static Icon CreateTrayIcon()
    {
        using (var bitmap = new Bitmap(16, 16))
        {
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.Gray);
            }

            return Icon.FromHandle(bitmap.GetHicon());
        }
    }

    private InfoPopup GetInfoPopup()
    {
        return infoPopup ?? (infoPopup = new InfoPopup());
    }
}
