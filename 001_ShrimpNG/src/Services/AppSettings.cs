using System.Text.Json;

namespace ShrimpNG.Services;

/// <summary>
/// Per-user preferences for this client. Loaded once on first access and kept in memory; <see cref="Save"/>
/// writes it back.
/// </summary>
public sealed class AppSettings
{
    /// The settings file under the user's local application data.
    private static readonly string FilePath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ShrimpNG", "app.json");

    /// <summary>
    /// The nested class defers loading until the first read, and the runtime's type initialisation
    /// makes that load happen once.
    /// </summary>
    public static AppSettings Current => Persisted.Value;

    public bool DeveloperMode { get; set; }

    public bool ConnectAtStartup { get; set; }

    public bool TrayMonochrome { get; set; }

    public bool SortByPing { get; set; }

    public string Theme { get; set; } = "system";

    /// <summary>Whether closing the main window hides it to the tray instead of quitting.
    /// </summary>
    public bool CloseToTray { get; set; } = true;

    public string Language { get; set; } = "system";

    /// <summary>
    /// How the client pings servers: <c>http</c> (the default), <c>tcp</c> or <c>tls</c>.
    /// </summary>
    public string PingMethod { get; set; } = "http";

    /// <summary>Checks for a newer release on launch and then at most daily; off leaves checking
    /// to a manual request.</summary>
    public bool AutoCheckAppUpdates { get; set; } = true;

    /// <summary>Downloads a found update in the background — only ever with <see cref="AutoCheckAppUpdates"/>
    /// on, so it never fetches anything on its own with checking off.</summary>
    public bool AutoDownloadAppUpdates { get; set; } = true;

    /// <summary>Skips that background download while the connection is metered.</summary>
    public bool AvoidMeteredAppUpdates { get; set; } = true;

    /// <summary>Holds the settings, loaded on the first read of <see cref="Current"/>.
    /// </summary>
    private static class Persisted
    {
        internal static readonly AppSettings Value = Load();
    }

    /// <summary>When the stable flight was last checked for updates.</summary>
    public DateTimeOffset? LastStableAppUpdateAttempt { get; set; }

    /// <summary>The same checker's timestamp when <see cref="AppUpdateBeta"/> is enabled.</summary>
    public DateTimeOffset? LastBetaAppUpdateAttempt { get; set; }

    /// The version this app last ran as, or null on the very first run.
    public string? LastRunAppVersion { get; set; }

    /// A pending "What's new" notice, raised when the app starts as a newer version than it last ran as.
    public bool AppWhatsNewPending { get; set; }

    /// Use the beta flight instead of the stable release.
    public bool AppUpdateBeta { get; set; }

    /// The moment of the most recent background app-update check for the selected flight, whether or not it
    /// found anything (see <see cref="AppUpdateCheckDue"/>).
    internal DateTimeOffset? LastAppUpdateAttempt
    {
        get => AppUpdateBeta ? LastBetaAppUpdateAttempt : LastStableAppUpdateAttempt;
        set
        {
            if (AppUpdateBeta)
            {
                LastBetaAppUpdateAttempt = value;
            }
            else
            {
                LastStableAppUpdateAttempt = value;
            }
        }
    }

    /// Whether the selected release flight is stale enough to check again: on (and at most once a day).
    internal bool AppUpdateCheckDue(DateTimeOffset now) => AutoCheckAppUpdates
        && (LastAppUpdateAttempt is not { } last || last > now || now - last >= TimeSpan.FromDays(1));

    /// Whether the release flight may auto-download: the check and auto-download toggles, minus the metered
    /// guard.
    internal bool CanAutoDownloadAppUpdate(Func<bool> isUnrestricted)
        => AutoCheckAppUpdates && AutoDownloadAppUpdates && (!AvoidMeteredAppUpdates || isUnrestricted());

    /// Records the installed version after a launch. True when it differs from the last run; the What's-new
    /// notice is only raised for an upgrade.
    internal bool RecordAppVersion(Version installed)
    {
        // Only major.minor.build is kept, so a revision-only change counts as the same version.
        var display = installed.ToString(3);
        if (LastRunAppVersion == display)
        {
            return false;
        }

        // No notice on first run (null), when the last version lacks a build part, or for a
        // downgrade; any change is still recorded.
        AppWhatsNewPending = Version.TryParse(LastRunAppVersion, out var previous) && previous.Build >= 0
            && previous < Version.Parse(display);
        LastRunAppVersion = display;
        return true;
    }

    private static AppSettings Load()
    {
        try
        {
            // A missing, unreadable or malformed file falls back to defaults; a JSON null yields
            // defaults too.
            return JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(FilePath)) ?? new();
        }
        catch (Exception)
        {
            return new();
        }
    }

    public void Save()
    {
        try
        {
            // Written to a sidecar and moved into place, so a reader sees either the previous complete
            // file or this one.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
            string temporary = FilePath + ".tmp";
            // Failures, including an unwritable profile, are swallowed, so a save can be lost
            // without notice.
            File.WriteAllText(temporary, JsonSerializer.Serialize(this));
            File.Move(temporary, FilePath, overwrite: true);
        }
        catch (Exception)
        {
        }
    }
}
