/*
 * Shows a small popup window with the current user, two startup toggles and buttons that close the
 * popup and pass the chosen action to the launcher application. PositionNearCursor shows the
 * window, lays it out and places it beside the mouse pointer, kept inside the working area of the
 * screen under the cursor. The toggle handlers save the bound property value to settings; on
 * failure they log, warn and reload the stored value. When the window loses activation it waits
 * briefly and closes unless it is active again or the cursor is over it, and ClosePopup's flag
 * makes closing happen only once.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using TeachDesktop;

#pragma warning disable 1591

public sealed partial class LauncherPopup: System.Windows.Window, System.ComponentModel.INotifyPropertyChanged
{
    /// <summary>
    /// Receives every menu action, always after the popup has started closing.
    /// </summary>
    private readonly LauncherApplication launcherApplication;

    private readonly UserAccount userAccount;

    private bool isStartupEnabled;

    private bool isHideLauncherOnStartupEnabled;

    /// <summary>
    /// Set only by ClosePopup; OnDeactivated checks it both before and after its delay.
    /// </summary>
    private bool isClosing;

    private readonly StartupSettings startupSettings = new StartupSettings();

    private readonly LauncherSettings launcherSettings = new LauncherSettings();

    /// <summary>
    /// Fields are loaded before DataContext is set, so the bindings see the stored user and toggle
    /// values.
    /// </summary>
    public LauncherPopup(LauncherApplication launcher)
    {
        launcherApplication = launcher;
        userAccount = new AccountService().LoadUser();
        isStartupEnabled = startupSettings.IsEnabled();
        isHideLauncherOnStartupEnabled = launcherSettings.LoadHideOnStartup();
        InitializeComponent();
        this.DataContext = this;
        this.Deactivated += OnDeactivated;
    }

    public System.Windows.Media.Imaging.BitmapSource HeaderIcon
    {
        get
        {
            return IconProvider.GetBannerImage();
        }
    }

    public string UserDisplayName
    {
        get
        {
            // Falls back to a resolved string when there is no account or the name is null, empty
            // or whitespace.
            return string.IsNullOrWhiteSpace(userAccount?.Name) ? StringResolver.Resolve(873970246) : userAccount.Name;
        }
    }

    public string UserSubtitle
    {
        get
        {
            return string.IsNullOrWhiteSpace(userAccount?.Email) ? StringResolver.Resolve(873970101) : userAccount.Email;
        }
    }

    public bool IsStartupEnabled
    {
        get
        {
            return isStartupEnabled;
        }
        set
        {
            // PropertyChanged is raised only on a real change, so reloading an unchanged value in
            // a catch block raises nothing.
            if (isStartupEnabled == value)
                return;

            isStartupEnabled = value;
            OnPropertyChanged(StringResolver.Resolve(873970068));
        }
    }

    public bool IsHideLauncherOnStartupEnabled
    {
        get
        {
            return isHideLauncherOnStartupEnabled;
        }
        set
        {
            if (isHideLauncherOnStartupEnabled == value)
                return;

            isHideLauncherOnStartupEnabled = value;
            OnPropertyChanged(StringResolver.Resolve(873970173));
        }
    }

    public void PositionNearCursor()
    {
        // Cursor and working-area values are physical pixels; dividing by the scale gives WPF
        // units, e.g. at 144 DPI the scale is 1.5 and cursor X 1500 becomes 1000.
        var cursor = System.Windows.Forms.Cursor.Position;
        var workArea = System.Windows.Forms.Screen.FromPoint(cursor).WorkingArea;
        var scale = GetDpiScale();
        var cursorX = cursor.X / scale;
        var cursorY = cursor.Y / scale;
        var areaLeft = workArea.Left / scale;
        var areaTop = workArea.Top / scale;
        var areaRight = workArea.Right / scale;
        var areaBottom = workArea.Bottom / scale;
        // The window must be shown and laid out first, because ActualWidth and ActualHeight stay 0
        // until layout has run.
        Show();
        this.UpdateLayout();
        // Puts the bottom-right corner 10 units past the cursor: cursor X 1000 and width 300 give
        // Left 710, right edge 1010.
        this.Left = cursorX - this.ActualWidth + 10d;
        this.Top = cursorY - this.ActualHeight + 10d;
        if (this.Left < areaLeft + 8d)
            this.Left = areaLeft + 8d;

        // Too close to the top flips the popup below the cursor instead of pinning it to the edge.
        if (this.Top < areaTop + 8d)
            this.Top = cursorY + 8d;

        // The right and bottom checks run last, so they win when the window is larger than the
        // margin-reduced area.
        if (this.Left + this.ActualWidth > areaRight - 8d)
            this.Left = areaRight - this.ActualWidth - 8d;

        if (this.Top + this.ActualHeight > areaBottom - 8d)
            this.Top = areaBottom - this.ActualHeight - 8d;

        AppLog.Info(string.Format(StringResolver.Resolve(873970136), this.Left, this.Top, this.ActualWidth, this.ActualHeight));
        Activate();
    }

    /// <summary>
    /// Reads horizontal DPI from the screen device context, so one scale is used for every monitor;
    /// 96 DPI gives 1.0.
    /// </summary>
    private static double GetDpiScale()
    {
        using (var graphics = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero))
        {
            return graphics.DpiX / 96d;
        }
    }

    private void OnOpenLauncherClick(object sender, System.Windows.RoutedEventArgs e)
    {
        ClosePopup();
        launcherApplication.ShowLauncher();
    }

    private void OnAccountClick(object sender, System.Windows.RoutedEventArgs e)
    {
        ClosePopup();
        launcherApplication.OpenAccount();
    }

    private void OnSettingsClick(object sender, System.Windows.RoutedEventArgs e)
    {
        ClosePopup();
        launcherApplication.OpenSettings();
    }

    private void OnAboutClick(object sender, System.Windows.RoutedEventArgs e)
    {
        ClosePopup();
        launcherApplication.ShowAbout();
    }

    private void OnStartupToggled(object sender, System.Windows.RoutedEventArgs e)
    {
        try
        {
            startupSettings.SetEnabled(IsStartupEnabled);
            AppLog.Info(StringResolver.Resolve(873969941) + IsStartupEnabled);
        }
        catch (System.Exception ex)
        {
            AppLog.Error(StringResolver.Resolve(873970030), ex);
            System.Windows.MessageBox.Show(StringResolver.Resolve(873969992), StringResolver.Resolve(873959106), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            // Reloads the stored value so the toggle shows what is actually saved rather than the
            // failed choice.
            IsStartupEnabled = startupSettings.IsEnabled();
        }
    }

    private void OnHideLauncherToggled(object sender, System.Windows.RoutedEventArgs e)
    {
        try
        {
            launcherSettings.SaveHideOnStartup(IsHideLauncherOnStartupEnabled);
            AppLog.Info(StringResolver.Resolve(873969827) + IsHideLauncherOnStartupEnabled);
        }
        catch (System.Exception ex)
        {
            AppLog.Error(StringResolver.Resolve(873969906), ex);
            System.Windows.MessageBox.Show(StringResolver.Resolve(873969862), StringResolver.Resolve(873959106), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            IsHideLauncherOnStartupEnabled = launcherSettings.LoadHideOnStartup();
        }
    }

    private void OnExitClick(object sender, System.Windows.RoutedEventArgs e)
    {
        ClosePopup();
        launcherApplication.Exit();
    }

    /// <summary>
    /// Exceptions are caught here because an async void handler has no caller to receive them.
    /// </summary>
    private async void OnDeactivated(object sender, System.EventArgs e)
    {
        if (isClosing)
            return;

        try
        {
            // The short wait lets activation settle, e.g. when focus returns to this window,
            // before deciding to close.
            await System.Threading.Tasks.Task.Delay(120);
            await this.Dispatcher.InvokeAsync(() =>
            {
                // Rechecked after the wait because a button click may already have closed the
                // window.
                if (isClosing || !this.IsLoaded)
                    return;

                var cursorOver = IsCursorOverWindow();
                if (IsActive || cursorOver)
                {
                    AppLog.Info(StringResolver.Resolve(873973690) + IsActive + StringResolver.Resolve(873973637) + cursorOver);
                    return;
                }

                ClosePopup();
            }, System.Windows.Threading.DispatcherPriority.Background);
        }
        catch (System.Exception ex)
        {
            AppLog.Error(StringResolver.Resolve(873970289), ex);
        }
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
        var handler = PropertyChanged;
        if (handler == null)
        {
            return;
        }

        handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    private void ClosePopup()
    {
        // A window that is not loaded is either not shown yet or already gone, so there is nothing
        // to close.
        if (isClosing || !this.IsLoaded)
            return;

        isClosing = true;
        // Unsubscribed first so a Deactivated event raised while closing does not start another
        // delayed check.
        this.Deactivated -= OnDeactivated;
        Close();
    }

    private bool IsCursorOverWindow()
    {
        try
        {
            var cursor = System.Windows.Forms.Cursor.Position;
            // PointFromScreen takes physical pixels and returns window-relative WPF units, which
            // match ActualWidth and ActualHeight.
            var point = this.PointFromScreen(new System.Windows.Point(cursor.X, cursor.Y));
            return point.X >= 0 && point.Y >= 0 && point.X <= this.ActualWidth && point.Y <= this.ActualHeight;
        }
        catch (System.Exception ex)
        {
            AppLog.Error(StringResolver.Resolve(873969697), ex);
            // Returning false lets a deactivated popup still close when the position cannot be
            // mapped.
            return false;
        }
    }
}

#pragma warning restore 1591
