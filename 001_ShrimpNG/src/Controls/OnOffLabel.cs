/*
 * Shows an On or Off label by stacking both TextBlocks in one Grid cell and toggling their
 * opacity, so the control keeps the size of the wider label in either state.
 */
using Microsoft.UI.Xaml.Controls;

namespace ShrimpNG.Controls;

public sealed class OnOffLabel : Grid
{
    private readonly TextBlock _on = new()
    {
        Text = Services.Texts.On,
        Opacity = 0,
    };

    private readonly TextBlock _off = new()
    {
        Text = Services.Texts.Off,
    };

    public OnOffLabel()
    {
        VerticalAlignment = Microsoft.UI.Xaml.VerticalAlignment.Center;

        // Both labels are hidden from the automation tree through the Raw view.
        Microsoft.UI.Xaml.Automation.AutomationProperties.SetAccessibilityView(_on,
            Microsoft.UI.Xaml.Automation.Peers.AccessibilityView.Raw);
        Microsoft.UI.Xaml.Automation.AutomationProperties.SetAccessibilityView(_off,
            Microsoft.UI.Xaml.Automation.Peers.AccessibilityView.Raw);
        Children.Add(_on);
        Children.Add(_off);
    }

    public bool IsOn
    {
        // The state is read back from the On label's opacity, so no separate field is kept.
        get => _on.Opacity > 0;
        set
        {
            _on.Opacity = value ? 1 : 0;
            _off.Opacity = value ? 0 : 1;
        }
    }

    public Microsoft.UI.Xaml.Style TextStyle
    {
        get => _off.Style;
        set { _on.Style = value; _off.Style = value; }
    }
}
