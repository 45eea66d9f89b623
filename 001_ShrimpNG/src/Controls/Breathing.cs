/*
 * Shows a busy state on a button by fading its icon's composition visual to 45% opacity and, when
 * system animations are on, looping a scale pulse on the button. Set records the wanted state and
 * starts or stops a one-shot timer. The timer's tick calls Show, and Hide eases both animations
 * back from wherever they are. The _wanted and _shown flags keep each transition from running
 * twice.
 */
using System;
using System.Numerics;

using Microsoft.UI.Composition;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Hosting;
using Microsoft.UI.Xaml.Media;

using Windows.UI.ViewManagement;

namespace ShrimpNG.Controls;

/// <summary>
/// A busy button's breathing, as composition animations: the icon dims and the
/// button pulses. Nothing textual changes, so a screen reader has nothing to
/// announce. The delay keeps short runs from showing at all. The pulse is
/// switched off by the system animations setting; the dim alone then carries
/// busy.
/// </summary>
public sealed class Breathing
{
    /// <summary>
    /// A busy run shorter than this ends before the tick: Set(false) stops the timer, and Hide
    /// returns early because nothing was shown.
    /// </summary>
    private static readonly TimeSpan Delay = TimeSpan.FromMilliseconds(300);
    private static readonly TimeSpan Fade = TimeSpan.FromMilliseconds(200);
    private static readonly TimeSpan Period = TimeSpan.FromMilliseconds(900);
    private const float Shrunk = 0.93f;
    private const float Dimmed = 0.45f;

    private readonly FrameworkElement _button;
    private readonly FrameworkElement _icon;
    private readonly DispatcherQueueTimer _delay;
    /// <summary>
    /// _wanted is what the caller last asked for, and _shown is whether the animations are running;
    /// the two differ during the delay.
    /// </summary>
    private bool _wanted;
    private bool _shown;

    public Breathing(FrameworkElement button, FrameworkElement icon)
    {
        _button = button;
        _icon = icon;
        _delay = button.DispatcherQueue.CreateTimer();
        _delay.Interval = Delay;
        _delay.IsRepeating = false;
        _delay.Tick += (_, _) => Show();
        // Keeping the centre point in step with the size makes the pulse shrink toward the middle,
        // not the top-left corner.
        button.SizeChanged += (_, _) => Center();
    }

    /// <summary>
    /// Show or hide the busy state. Only the composition layer changes,
    /// because anything textual would re-announce itself.
    /// </summary>
    public void Set(bool busy)
    {
        // Without this guard, a repeated Set(true) would restart the timer and push the show back.
        if (busy == _wanted) return;
        _wanted = busy;
        if (busy) _delay.Start(); else { _delay.Stop(); Hide(); }
    }

    private static bool AnimationsEnabled()
    {
        // If the setting cannot be read, the pulse runs as though animations were on.
        try { return new UISettings().AnimationsEnabled; } catch (Exception) { return true; }
    }

    private void Center() => ElementCompositionPreview.GetElementVisual(_button).CenterPoint =
        new Vector3((float)_button.ActualWidth / 2, (float)_button.ActualHeight / 2, 0);

    private void Show()
    {
        // This guards against a tick after busy was withdrawn, and against showing twice.
        if (!_wanted || _shown) return;
        _shown = true;
        var icon = ElementCompositionPreview.GetElementVisual(_icon);
        var compositor = icon.Compositor;
        // Stopping first lets the fade start from the current opacity, so a reversal midway does
        // not jump.
        icon.StopAnimation(nameof(icon.Opacity));
        icon.StartAnimation(nameof(icon.Opacity), Fading(compositor, icon.Opacity, Dimmed));
        if (!AnimationsEnabled()) return;
        Center();
        var button = ElementCompositionPreview.GetElementVisual(_button);
        var easing = compositor.CreateCubicBezierEasingFunction(new(0.37f, 0f), new(0.63f, 1f));
        var scale = compositor.CreateVector3KeyFrameAnimation();
        scale.InsertKeyFrame(0, Vector3.One);
        // At 450 ms of the 900 ms period the button is at 93% size, and it is back to full at 900
        // ms, looping forever.
        scale.InsertKeyFrame(0.5f, new(Shrunk, Shrunk, 1), easing);
        scale.InsertKeyFrame(1, Vector3.One, easing);
        scale.Duration = Period;
        scale.IterationBehavior = AnimationIterationBehavior.Forever;
        button.StartAnimation(nameof(button.Scale), scale);
    }

    private void Hide()
    {
        if (!_shown) return;
        _shown = false;
        var icon = ElementCompositionPreview.GetElementVisual(_icon);
        var compositor = icon.Compositor;
        icon.StopAnimation(nameof(icon.Opacity));
        icon.StartAnimation(nameof(icon.Opacity), Fading(compositor, icon.Opacity, 1));
        var button = ElementCompositionPreview.GetElementVisual(_button);
        button.StopAnimation(nameof(button.Scale));
        var size = compositor.CreateVector3KeyFrameAnimation();
        // This starts from the scale the stopped pulse left behind. If the pulse never ran, it
        // goes from one to one, with no visible change.
        size.InsertKeyFrame(0, button.Scale);
        size.InsertKeyFrame(1, Vector3.One);
        size.Duration = Fade;
        button.StartAnimation(nameof(button.Scale), size);
    }

    private static ScalarKeyFrameAnimation Fading(Compositor compositor, float from, float to)
    {
        var fading = compositor.CreateScalarKeyFrameAnimation();
        fading.InsertKeyFrame(0, from);
        fading.InsertKeyFrame(1, to);
        fading.Duration = Fade;
        return fading;
    }
}
