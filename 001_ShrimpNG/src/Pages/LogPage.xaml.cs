using ShrimpNG.Core.V1;

namespace ShrimpNG.Pages;

/// <summary>
/// Record equality compares Session, so equal sessions give equal targets.
/// </summary>
public sealed record LogTarget(LogSession Session);
