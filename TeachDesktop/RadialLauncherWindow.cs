using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TeachDesktop.Core.Shortcuts;

namespace TeachDesktop
{
    /// <summary>
    /// The launcher, the program's main window: one button a shortcut. Closing only hides it, since
    /// the program lives in the tray.
    /// </summary>
    public sealed class RadialLauncherWindow : Window
    {
        public RadialLauncherWindow(IEnumerable<ShortcutDefinition> shortcuts, Action<ShortcutDefinition> open)
        {
            Width = 560;
            // A fixed size, since the announcement windows find this window's monitor from its Width and
            // Height, which stay NaN under SizeToContent.
            Height = 400;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var panel = new WrapPanel { Margin = new Thickness(12) };
            foreach (var shortcut in shortcuts)
            {
                var button = new Button { Content = shortcut.Label, Width = 120, Height = 48, Margin = new Thickness(6) };
                if (!string.IsNullOrWhiteSpace(shortcut.ColorHex))
                {
                    try
                    {
                        button.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(shortcut.ColorHex));
                    }
                    catch (FormatException)
                    {
                        // A colour that does not parse leaves the default background.
                    }
                }

                button.Click += (sender, e) => open(shortcut);
                panel.Children.Add(button);
            }

            Content = new ScrollViewer { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            Closing += (sender, e) =>
            {
                e.Cancel = true;
                Hide();
            };
        }
    }
}
