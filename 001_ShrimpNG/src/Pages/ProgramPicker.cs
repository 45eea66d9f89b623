/*
 * Builds a dialog that lists running programs, filters them by search text and by whether
 * background processes without a window are shown, and returns the file names the user checked.
 * PickAsync creates the picker and shows the dialog without waiting for it. It then loads the
 * process list on a worker thread, fills the list, and only afterwards awaits the dialog result.
 * Fill rebuilds the ListView whenever the search or toggle changes, and List_SelectionChanged
 * copies user checks into _picked so they outlast each rebuild. Icons are cached in a static
 * dictionary shared by every picker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Storage;

using ShrimpNG.Services;

namespace ShrimpNG.Pages;

/// <summary>
/// Dialog for choosing one or several running programs. The checkmarks survive
/// the search.
/// </summary>
sealed class ProgramPicker
{
    /// <summary>
    /// Keyed by executable path, ignoring case. Being static, it lives for the whole process and is
    /// reused by later dialogs.
    /// </summary>
    static readonly Dictionary<string, BitmapImage> Icons = new(StringComparer.OrdinalIgnoreCase);

    readonly ContentDialog _dialog;
    readonly TextBox _search;
    readonly ToggleSwitch _background;
    readonly TextBlock _count;
    readonly ListView _list;
    readonly ProgressRing _loading;
    /// <summary>
    /// File names the user has checked, ignoring case. This set, not the ListView's selection,
    /// decides the result, so checks survive rows being filtered out.
    /// </summary>
    readonly HashSet<string> _picked = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Programs the caller already has. They are shown checked and disabled, and are never counted
    /// or returned.
    /// </summary>
    readonly HashSet<string> _have;
    /// <summary>
    /// Empty until LoadAsync finishes, so typing before then fills an empty list.
    /// </summary>
    List<RunningPrograms.Program> _programs = [];
    /// <summary>
    /// True only while Fill rebuilds the list, so the selection events Fill causes itself are not
    /// taken as user choices.
    /// </summary>
    bool _filling;

    ProgramPicker(FrameworkElement owner, IEnumerable<string> have)
    {
        _have = new HashSet<string>(have, StringComparer.OrdinalIgnoreCase);

        _search = new TextBox
        {
            PlaceholderText = Texts.Search,
            IsSpellCheckEnabled = false,
        };
        _search.TextChanged += (_, _) => Fill();

        _count = new TextBlock
        {
            Style = (Style)Application.Current.Resources["SecondaryTextStyle"],
            VerticalAlignment = VerticalAlignment.Center,
        };

        // The switch has no visible text of its own. The label in column 1 describes it, and the
        // automation name below gives screen readers the same text.
        _background = new ToggleSwitch
        {
            OnContent = "",
            OffContent = "",
            MinWidth = 0,
            VerticalAlignment = VerticalAlignment.Center,
        };
        SetAutomationName(_background, Texts.ShowBackground);
        _background.Toggled += (_, _) => Fill();
        var backgroundLabel = new TextBlock
        {
            Text = Texts.ShowBackground,
            Style = (Style)Application.Current.Resources["SecondaryTextStyle"],
            VerticalAlignment = VerticalAlignment.Center,
        };

        var options = new Grid { ColumnSpacing = 8 };
        options.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        options.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        options.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        options.Children.Add(_count);
        Grid.SetColumn(backgroundLabel, 1);
        options.Children.Add(backgroundLabel);
        Grid.SetColumn(_background, 2);
        options.Children.Add(_background);

        // Multiple selection mode is what draws the checkmarks.
        _list = new ListView { SelectionMode = ListViewSelectionMode.Multiple, Height = 320 };
        _list.SelectionChanged += List_SelectionChanged;

        _loading = new ProgressRing
        {
            IsActive = true,
            Width = 32,
            Height = 32,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
        };

        var listLayer = new Grid();
        listLayer.Children.Add(_list);
        // Added after the list, so the ring sits on top of it until LoadAsync collapses it.
        listLayer.Children.Add(_loading);

        var border = new Border
        {
            Style = (Style)Application.Current.Resources["CardBorderStyle"],
            Padding = new Thickness(2),
            Child = listLayer,
        };

        var layout = new StackPanel { Spacing = 10, Width = 480 };
        layout.Children.Add(_search);
        layout.Children.Add(options);
        layout.Children.Add(border);
        layout.Children.Add(new TextBlock
        {
            Text = Texts.ProgramFileHint,
            Style = (Style)Application.Current.Resources["SecondaryTextStyle"],
            TextWrapping = TextWrapping.Wrap,
        });

        _dialog = new ContentDialog
        {
            XamlRoot = owner.XamlRoot,
            RequestedTheme = owner.ActualTheme,
            Title = Texts.RunningPrograms,
            Content = layout,
            PrimaryButtonText = Texts.AddCount(0),
            IsPrimaryButtonEnabled = false,
            CloseButtonText = Texts.Cancel,
            DefaultButton = ContentDialogButton.Primary,
        };
    }

    /// <summary>Selected programs, or an empty list when cancelled.</summary>
    public static async Task<List<string>> PickAsync(FrameworkElement owner, IEnumerable<string> have)
    {
        var picker = new ProgramPicker(owner, have);
        // Not awaited here, so the dialog is on screen while processes are still being listed.
        var dialog = picker._dialog.ShowAsync();
        await picker.LoadAsync();

        // Walks _programs in their listed order and keeps those whose file name was picked.
        // Distinct collapses processes sharing a file name, so three processes of one executable
        // yield one entry.
        return await dialog == ContentDialogResult.Primary
            ? picker._programs.Where(p => picker._picked.Contains(p.FileName)).Select(p => p.FileName).Distinct(StringComparer.OrdinalIgnoreCase).ToList()
            : [];
    }

    /// <summary>Lists processes in the background, so the dialog appears instantly.</summary>
    async Task LoadAsync()
    {
        // Runs on the thread pool. Any exception becomes an empty list rather than failing the
        // dialog.
        try { _programs = await Task.Run(RunningPrograms.List); }
        catch (Exception) { _programs = []; }

        _loading.IsActive = false;
        _loading.Visibility = Visibility.Collapsed;
        // Counts only programs with a window, whatever the toggle or search says.
        _count.Text = Texts.ProgramsWithWindows(_programs.Count(p => p.HasWindow));

        Fill();
    }

    void Fill()
    {
        // Trimmed, so a search of only spaces filters nothing.
        var text = _search.Text.Trim();

        _filling = true;
        try
        {
            // Clearing raises SelectionChanged with the removed rows; _filling stops that from
            // emptying _picked.
            _list.Items.Clear();
            foreach (var p in _programs)
            {
                if (!p.HasWindow && !_background.IsOn) continue;
                // A row stays if its title matches (current culture, ignoring case) or its file
                // name matches (ordinal, ignoring case).
                if (text.Length > 0 && !p.Title.Contains(text, StringComparison.CurrentCultureIgnoreCase)
                    && !p.FileName.Contains(text, StringComparison.OrdinalIgnoreCase)) continue;

                // A program already added is shown checked,
                // but it is not offered again.
                var alreadyAdded = _have.Contains(p.FileName);

                // Tag carries the file name that List_SelectionChanged reads back. Disabling the
                // row stops the user from toggling a program already added.
                var item = new ListViewItem { Content = Row(p), Tag = p.FileName, IsEnabled = !alreadyAdded };
                _list.Items.Add(item);
                // Re-applies checks from _picked and _have, so every visible row for a checked
                // file name comes back checked after filtering.
                if (alreadyAdded || _picked.Contains(p.FileName)) _list.SelectedItems.Add(item);
            }
        }
        finally
        {
            _filling = false;
        }
    }

    void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_filling) return;

        foreach (var item in e.AddedItems.OfType<ListViewItem>()) _picked.Add((string)item.Tag);
        foreach (var item in e.RemovedItems.OfType<ListViewItem>()) _picked.Remove((string)item.Tag);

        // Keeps already-added names out of the count and the result, whatever reached the
        // selection.
        _picked.ExceptWith(_have);

        _dialog.PrimaryButtonText = Texts.AddCount(_picked.Count);
        // With nothing picked, the Add button is disabled.
        _dialog.IsPrimaryButtonEnabled = _picked.Count > 0;
    }

    static Grid Row(RunningPrograms.Program program)
    {
        var row = new Grid { ColumnSpacing = 10, Padding = new Thickness(0, 6, 0, 6) };
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        var icon = new Image { Width = 20, Height = 20, VerticalAlignment = VerticalAlignment.Center };
        // Deliberately not awaited: the row is returned at once and the icon appears when loaded.
        // SetIconAsync catches its own exceptions.
        _ = SetIconAsync(icon, program.Path);
        row.Children.Add(icon);

        var labels = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
        // Shows only the file name when the title equals it, with or without ".exe"; title
        // "notepad" and file "notepad.exe" give "notepad.exe", otherwise "Title · FileName".
        labels.Children.Add(new TextBlock
        {
            Text = string.Equals(program.Title + ".exe", program.FileName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(program.Title, program.FileName, StringComparison.OrdinalIgnoreCase)
                ? program.FileName
                : program.Title + " · " + program.FileName,
            TextTrimming = TextTrimming.CharacterEllipsis,
        });
        var path = new TextBlock
        {
            Text = program.Path,
            Style = (Style)Application.Current.Resources["SecondaryTextStyle"],
            TextTrimming = TextTrimming.CharacterEllipsis,
        };
        // The path text is trimmed with an ellipsis, so the tooltip shows it in full.
        ToolTipService.SetToolTip(path, program.Path);
        labels.Children.Add(path);

        Grid.SetColumn(labels, 1);
        row.Children.Add(labels);

        return row;
    }

    /// <summary>
    /// Program icon for the list. Rows only know the path, hence the thumbnail
    /// API rather than something asking for the icon directly. Processes often
    /// share a path, so the image is kept and each is fetched only once.
    /// Failures leave the row without its icon.
    /// </summary>
    static async Task SetIconAsync(Image image, string path)
    {
        // A cached path is set synchronously with no file access.
        if (Icons.TryGetValue(path, out var cached))
        {
            image.Source = cached;
            return;
        }

        try
        {
            var file = await StorageFile.GetFileFromPathAsync(path);
            using var thumb = await file.GetThumbnailAsync(
                Windows.Storage.FileProperties.ThumbnailMode.SingleItem, 32,
                Windows.Storage.FileProperties.ThumbnailOptions.ResizeThumbnail);
            // A missing thumbnail caches nothing, so a later row with the same path tries again.
            if (thumb == null) return;

            var bitmap = new BitmapImage();
            await bitmap.SetSourceAsync(thumb);
            // Only successful loads are stored; failures in the catch below are not cached.
            Icons[path] = bitmap;
            image.Source = bitmap;
        }
        catch (Exception)
        {
            // No icon, nothing more.
        }
    }

    /// <summary>
    /// Gives the switch, which shows no text, an accessible name.
    /// </summary>
    static void SetAutomationName(UIElement element, string name)
    {
        Microsoft.UI.Xaml.Automation.AutomationProperties.SetName(element, name);
    }
}
