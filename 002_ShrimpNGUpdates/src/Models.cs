using System;
using System.Collections.Generic;

namespace ShrimpNG.Updates;

/// <summary>
/// Numeric values are fixed explicitly, so a stored or serialized channel keeps its meaning if
/// members are reordered.
/// </summary>
public enum UpdateChannel
{
    /// <summary>
    /// Zero is the default value, so an unset channel reads as Stable.
    /// </summary>
    Stable = 0,
    Beta = 1,
}

/// <summary>
/// A downloadable installer for a given CPU architecture with its expected hash, size, and minimum OS build.
/// </summary>
/// <param name="Url">URL of the installer.</param>
/// <param name="Sha256">Hex SHA-256 of the installer bytes.</param>
/// <param name="Size">Expected installer size in bytes.</param>
/// <param name="MinWindowsBuild">Minimum Windows build number that can run this build.</param>
public sealed record UpdateBuild(Uri Url, string Sha256, long Size, int MinWindowsBuild);

/// <summary>
/// One published release: version, date, and notes per language. <see cref="Notes"/> keys are
/// language codes (<c>en</c>, <c>ru</c>).
/// </summary>
public sealed record UpdateRelease(Version Version, DateOnly Date,
    IReadOnlyDictionary<string, IReadOnlyList<string>> Notes);

/// <summary>An update that is applicable to the installed version, on the current architecture.</summary>
public sealed record UpdateOffer(UpdateRelease Release, UpdateBuild Build);
