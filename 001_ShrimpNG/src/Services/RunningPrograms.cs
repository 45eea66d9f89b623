using System.ComponentModel;
using System.Diagnostics;

namespace ShrimpNG.Services;

/// <summary>The programs running now, for a rule's "choose from running…".</summary>
public static class RunningPrograms
{
    /// <summary>A program file: its full path, its file name (what a rule stores), and what to call it.</summary>
    public sealed record Program(string Path, string FileName, string Title, bool HasWindow);

    /// <summary>
    /// One entry a program file, those with a window first. Processes whose file can't be read,
    /// such as another user's or the system's, are left out. Slow: call it off the UI thread.
    /// </summary>
    public static List<Program> List()
    {
        var programs = new Dictionary<string, Program>(StringComparer.OrdinalIgnoreCase);
        foreach (var process in Process.GetProcesses())
        {
            using (process)
            {
                string? path;
                try { path = process.MainModule?.FileName; }
                catch (Exception e) when (e is Win32Exception or InvalidOperationException or NotSupportedException) { continue; }
                if (string.IsNullOrEmpty(path)) continue;
                var hasWindow = process.MainWindowHandle != 0 && process.MainWindowTitle.Length > 0;
                var program = new Program(path, System.IO.Path.GetFileName(path), hasWindow ? process.MainWindowTitle : process.ProcessName, hasWindow);
                // Of a program's many processes, the one with a window names it.
                if (!programs.TryGetValue(path, out var seen) || hasWindow && !seen.HasWindow) programs[path] = program;
            }
        }
        return programs.Values.OrderBy(p => !p.HasWindow).ThenBy(p => p.Title, StringComparer.CurrentCultureIgnoreCase).ToList();
    }
}
