using System;
using System.Collections.Generic;

namespace ShrimpNG.Updates;

/// <summary>
/// The payload of an update feed: the current release for a channel, the latest build per
/// architecture, and the recent release history.
/// </summary>
public sealed record UpdateManifest(
    UpdateChannel Channel,
    UpdateRelease Latest,
    IReadOnlyDictionary<string, UpdateBuild> Builds,
    IReadOnlyList<UpdateRelease> History)
{
    /// <summary>
    /// Returns the offer for the running install, or <c>null</c> when there's nothing to install:
    /// already current/newer (comparing major, minor and build only), an unsupported architecture,
    /// no build for this architecture, or the OS is older than the build's minimum.
    /// </summary>
    public UpdateOffer? GetOffer(Version installed, string architecture, int windowsBuild)
    {
        // Only the version is guarded; a null architecture matches no pattern and yields no offer.
        ArgumentNullException.ThrowIfNull(installed);

        var latest = Latest.Version;
        if ((latest.Major, latest.Minor, latest.Build).CompareTo((installed.Major, installed.Minor, installed.Build)) <= 0
            || architecture is not ("x64" or "arm64"))
        {
            return null;
        }

        // The OS check is inclusive: a build with minimum 22000 is offered on build 22000.
        return Builds.TryGetValue(architecture, out var build) && windowsBuild >= build.MinWindowsBuild
            ? new UpdateOffer(Latest, build)
            : null;
    }
}
