using Microsoft.UI.Xaml.Controls;

namespace ShrimpNG.Services;

// What shows after an import: its severity, title and message.
public sealed record ImportNotice(InfoBarSeverity Severity, string Title, string Message);
