using System;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;

using ShrimpNG.Services;

namespace ShrimpNG.Controls;

/// <summary>
/// A page's breadcrumb: a button for each level above, each followed by a
/// chevron, then the current page.
/// </summary>
public static class Crumbs
{
    /// <summary>
    /// Replace the panel's crumbs: one button per level above, then the
    /// current page — the last piece is a heading so a reader can find the
    /// page by its landmarks.
    /// </summary>
    public static void Fill(Panel panel, string current, params (string Text, Action Open)[] above)
    {
        // Clearing first lets this be called again whenever the page's path changes.
        panel.Children.Clear();
        foreach (var (text, open) in above)
        {
            var button = new Button { Content = text, Style = (Style)Application.Current.Resources["CrumbButtonStyle"] };
            // Each button's click handler calls the action given for its level.
            button.Click += (_, _) => open();
            panel.Children.Add(button);
            panel.Children.Add(new FontIcon { Glyph = "\uE76C", Style = (Style)Application.Current.Resources["CrumbChevronStyle"] });
        }
        var page = new RichTextBlock { Style = (Style)Application.Current.Resources["CrumbCurrentStyle"] };
        Emoji.SetText(page, current);
        // The screen reader gets the name without its emoji.
        AutomationProperties.SetName(page, AppleEmoji.Strip(current));
        // Level 1 marks the current page as the heading a screen reader can jump to.
        AutomationProperties.SetHeadingLevel(page, AutomationHeadingLevel.Level1);
        panel.Children.Add(page);
    }
}
