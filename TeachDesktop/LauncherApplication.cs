using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Speech.Synthesis;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Threading;
using TeachDesktop;
using TeachDesktop.Core.Announcements;
using TeachDesktop.Core.Layout;
using TeachDesktop.Core.Runtime;
using TeachDesktop.Core.Settings;
using TeachDesktop.Core.Shortcuts;

/// <summary>
/// The program: the launcher window, the tray icon with its popup, the web window and the
/// announcements polled from the server.
/// </summary>
public sealed class LauncherApplication
{
    private readonly System.Windows.Application application;

    private readonly string settingsPath = DataFolder.PathOf("settings.json");

    private readonly DesktopSettings settings;

    private readonly RadialLauncherWindow launcherWindow;

    private readonly NotifyIcon trayIcon;

    private readonly AnnouncementService announcementService = new AnnouncementService();

    private readonly DispatcherTimer pollTimer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(1) };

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
        if (!new LauncherSettings().LoadHideOnStartup())
        {
            launcherWindow.Show();
        }

        trayIcon = new NotifyIcon { Icon = CreateTrayIcon(), Visible = true };
        trayIcon.Click += (sender, e) => new LauncherPopup(this).PositionNearCursor();
        CookieClient.LoadSettingsAsync().ContinueWith(task => AppLog.Error("Loading the account failed.", task.Exception), TaskContinuationOptions.OnlyOnFaulted);
        if (settings.AnnouncerEnabled)
        {
            pollTimer.Tick += async (sender, e) => await PollAnnouncementsAsync();
            pollTimer.Start();
            _ = PollAnnouncementsAsync();
        }
    }

    [STAThread]
    public static void Main()
    {
        // The program lives in the tray, so it ends only when told to. It starts once the dispatcher
        // runs, so that awaited calls come back to the window thread.
        var application = new System.Windows.Application { ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown };
        application.Startup += (sender, e) => new LauncherApplication(application);
        application.Run();
    }

    /// <summary>
    /// Shows and activates the launcher window.
    /// </summary>
    public void ShowLauncher()
    {
        launcherWindow.Show();
        launcherWindow.WindowState = System.Windows.WindowState.Normal;
        launcherWindow.Activate();
    }

    /// <summary>
    /// Opens the platform in the web window.
    /// </summary>
    public void OpenAccount()
    {
        OpenWebPage(settings.PlatformOrigin, null);
    }

    /// <summary>
    /// Opens settings.json with the shell.
    /// </summary>
    public void OpenSettings()
    {
        OpenWithShell(settingsPath);
    }

    /// <summary>
    /// Shows the program's version.
    /// </summary>
    public void ShowAbout()
    {
        infoPopup = infoPopup ?? new InfoPopup();
        infoPopup.ShowDetails(DesktopVersionInfo.GetCurrentVersion(), null, null);
    }

    /// <summary>
    /// Ends the program.
    /// </summary>
    public void Exit()
    {
        pollTimer.Stop();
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
            OpenSettings();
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
            AppLog.Error("Opening " + target + " failed.", ex);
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

    /// <summary>
    /// A failed poll is logged, and the timer polls again.
    /// </summary>
    private async Task PollAnnouncementsAsync()
    {
        try
        {
            var collection = await announcementService.LoadAnnouncementsAsync();
            if (collection.RequiresLogin)
            {
                AppLog.Info("Announcements need a signed-in account.");
            }

            foreach (var item in collection.Items)
            {
                await AnnounceAsync(item);
            }
        }
        catch (Exception ex)
        {
            AppLog.Error("Polling announcements failed.", ex);
        }
    }

    /// <summary>
    /// Shows and speaks one announcement, then reports it. Where the answer does not allow the
    /// popup, the announcement is forgotten so that the next poll brings it again.
    /// </summary>
    private async Task AnnounceAsync(AnnouncementItem item)
    {
        var displayed = false;
        var spoken = false;
        string failureReason = null;
        try
        {
            if (item.ShouldPopup)
            {
                ShowAnnouncement(item);
                displayed = true;
            }

            if (item.ShouldSpeak)
            {
                var text = string.IsNullOrWhiteSpace(item.SpeakText) ? item.Text : item.SpeakText;
                await Task.Run(() => Speak(text, item.VoiceRepeatCount));
                spoken = true;
            }
        }
        catch (Exception ex)
        {
            failureReason = ex.Message;
            AppLog.Error("Announcing " + item.Id + " failed.", ex);
        }

        var options = await announcementService.ReportCompletionAsync(item.Id, displayed, spoken, failureReason != null, failureReason);
        if (!options.ShowPopup())
        {
            announcementService.ForgetAnnouncement(item.Id);
        }
    }

    private void ShowAnnouncement(AnnouncementItem item)
    {
        switch (item.DisplayMode)
        {
            case AnnouncementDisplayMode.ScrollBanner:
                scrollToast = scrollToast ?? new ScrollToast();
                scrollToast.ShowMessage(item.Text, item.AutoCloseAfterMs, item.Title);
                scrollToast.ScheduleHide();
                break;
            case AnnouncementDisplayMode.FullScreen:
                overlayWindow = overlayWindow ?? new OverlayWindow();
                overlayWindow.ShowNotice(item.Title, item.Text, null);
                // StartAutoHide takes whole seconds, so part of a second rounds up.
                overlayWindow.StartAutoHide((item.AutoCloseAfterMs + 999) / 1000);
                break;
            case AnnouncementDisplayMode.InfoPopup:
                infoPopup = infoPopup ?? new InfoPopup();
                infoPopup.ShowDetails(item.Text, null, item.Title);
                infoPopup.StartCloseTimer(item.AutoCloseAfterMs);
                break;
            default:
                toastWindow = toastWindow ?? new ToastWindow();
                toastWindow.ShowMessage(item.Title, item.Text);
                toastWindow.SetAutoHideDelay(item.AutoCloseAfterMs);
                break;
        }
    }

    private static void Speak(string text, int repeatCount)
    {
        using (var synthesizer = new SpeechSynthesizer())
        {
            synthesizer.SetOutputToDefaultAudioDevice();
            for (var i = 0; i < repeatCount; i++)
            {
                synthesizer.Speak(text);
            }
        }
    }
}
