namespace ShrimpNG.Services;

/// <summary>Where the app's own update stands.</summary>
internal enum AppUpdateState
{
    Idle,
    Checking,
    UpToDate,
    /// <summary>A newer release; with no Offer when the feed has no build for this machine.</summary>
    Available,
    Unsupported,
    CheckFailed,
    Downloading,
    DownloadFailed,
    Ready,
    Installing,
    InstallFailed,
}

/// <summary>Why a check or a download failed.</summary>
internal enum AppUpdateError
{
    None,
    Network,
    /// <summary>The feed failed verification: a bad signature or payload.</summary>
    Feed,
    /// <summary>The installer doesn't match the feed's size and SHA-256.</summary>
    Corrupt,
}
