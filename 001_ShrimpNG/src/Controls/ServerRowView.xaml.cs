using System.ComponentModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using ShrimpNG.Models;

namespace ShrimpNG.Controls;

/// <summary>
/// One service row: "Protocol  [badge]  Name" with a right-hand detail column and a
/// hover-revealed ping button. With "Fit protocol" on, the protocol column sizes
/// itself to its text instead of keeping its fixed width.
/// </summary>
public sealed partial class ServerRowView : UserControl
{
    public static readonly DependencyProperty RowProperty = DependencyProperty.Register(
        nameof(Row), typeof(ServerRow), typeof(ServerRowView),
        new PropertyMetadata(null, (d, _) => ((ServerRowView)d).OnRowChanged()));

    /// <summary>
    /// When on, the protocol column is auto-sized; when off, it goes back to the
    /// width it was declared with.
    /// </summary>
    public static readonly DependencyProperty FitProtocolProperty = DependencyProperty.Register(
        nameof(FitProtocol), typeof(bool), typeof(ServerRowView),
        new PropertyMetadata(false, (d, e) =>
        {
            var row = (ServerRowView)d;
            row.ProtocolColumn.Width = (bool)e.NewValue ? GridLength.Auto : row._protocolWidth;
        }));

    private readonly GridLength _protocolWidth;
    private bool _hover;
    private ServerRow? _followed;

    public ServerRowView()
    {
        InitializeComponent();
        // Kept before any FitProtocol change so that turning it off restores the width declared in
        // XAML (72), not Auto.
        _protocolWidth = ProtocolColumn.Width;
        Loaded += (_, _) =>
        {
            ApplyHeader();
            Follow(Row);
        };
        // Dropping the subscription on unload keeps a long-lived row from holding this view alive.
        Unloaded += (_, _) => Follow(null);
    }

    public bool FitProtocol
    {
        get => (bool)GetValue(FitProtocolProperty);
        set => SetValue(FitProtocolProperty, value);
    }

    private void OnRowChanged()
    {
        ApplyHeader();
        // Before load, Follow waits for Loaded; subscribing here too would leave a handler that
        // Unloaded cannot see until the next Follow.
        if (IsLoaded) Follow(Row);
    }

    /// <summary>
    /// Tracks the row so the chain button's reveal follows IsChainEntry, which can
    /// change after the row is first shown.
    /// </summary>
    private void Follow(ServerRow? row)
    {
        // Unhooks the previous row first so a recycled row view never reacts to a row it no longer
        // shows.
        if (_followed is not null) _followed.PropertyChanged -= Row_PropertyChanged;
        _followed = row;
        if (row is not null) row.PropertyChanged += Row_PropertyChanged;
        ShowButtons();
    }

    private void Row_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ServerRow.IsChainEntry)) ShowButtons();
    }

    /// <summary>
    /// A section heading's list item stops answering taps and keyboard focus.
    /// </summary>
    private void ApplyHeader()
    {
        if (ItemOf(this) is not { } item) return;
        var header = Row?.IsHeader == true;
        // Clears both flags when the row is not a heading, because a recycled item may have been a
        // heading before.
        item.IsHitTestVisible = !header;
        item.IsTabStop = !header;
    }

    private static SelectorItem? ItemOf(DependencyObject element)
    {
        // The SelectorItem is an ancestor only once the control is in the visual tree, so before
        // load this finds nothing and ApplyHeader does nothing; Loaded runs it again.
        for (var h = VisualTreeHelper.GetParent(element); h is not null; h = VisualTreeHelper.GetParent(h))
            if (h is SelectorItem item) return item;
        return null;
    }

    /// <summary>
    /// Which row a button in this list's row template was tapped from: walks up
    /// to the containing ListViewItem, stopping at the list itself.
    /// </summary>
    public static ServerRow? RowOf(ListView list, object source)
    {
        // Stops at the list so a source outside any item never climbs past it into unrelated
        // containers; returns null then.
        for (var h = source as DependencyObject; h is not null && h != list; h = VisualTreeHelper.GetParent(h))
            if (h is ListViewItem item)
                return list.ItemFromContainer(item) as ServerRow;
        return null;
    }

    public ServerRow? Row
    {
        get => (ServerRow?)GetValue(RowProperty);
        set => SetValue(RowProperty, value);
    }

    /// <summary>Raised when the hover ping button is tapped.</summary>
    public event RoutedEventHandler? PingClick;

    /// <summary>Raised when the chain button is tapped.</summary>
    public event RoutedEventHandler? ChainClick;

    private void Root_PointerEntered(object sender, PointerRoutedEventArgs e)
    {
        _hover = true;
        ShowButtons();
    }

    private void Root_PointerExited(object sender, PointerRoutedEventArgs e)
    {
        _hover = false;
        ShowButtons();
    }

    private void ShowButtons()
    {
        PingButton.Opacity = _hover ? 1 : 0;
        // Hit testing follows opacity so an invisible button cannot swallow taps.
        PingButton.IsHitTestVisible = _hover;
        // Off a chain entry, the button only shows while hovering to append; on
        // one, it stays visible for removal.
        var chain = _hover || Row?.IsChainEntry == true;
        ChainButton.Opacity = chain ? 1 : 0;
        ChainButton.IsHitTestVisible = chain;
    }

    private void PingButton_Click(object sender, RoutedEventArgs e) => PingClick?.Invoke(this, e);

    private void ChainButton_Click(object sender, RoutedEventArgs e) => ChainClick?.Invoke(this, e);
}
