/*
 * Turns launch at sign-in on and off through a value in the current user's Run key. The value
 * holds the quoted executable path followed by "--autostart". IsEnabled is true only when that
 * value exactly matches this executable's command, ignoring case, and StartupApproved has no entry
 * or has one with the low bit of its first byte clear. Any registry error reads as off. Set
 * removes the StartupApproved entry before it writes or deletes the Run value.
 */
using System.Xml.Serialization;
using Microsoft.Win32;
using WindowsIdentity = System.Security.Principal.WindowsIdentity;

namespace ShrimpNG.Services;

/// <summary>Manages a per-user Run key, with StartupApproved disabled treated as off.</summary>
public static class Autostart
{
    public const string Argument = "--autostart";
    private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
    private const string ApprovedKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\StartupApproved\Run";
    private const string ValueName = "ShrimpNG";

    /// <summary>
    /// Produces, for example, "\"...\ShrimpNG.exe\" --autostart". The path is quoted so that spaces
    /// in it survive.
    /// </summary>
    private static string Command => "\"" + Environment.ProcessPath + "\" " + Argument;

    public static bool IsEnabled
    {
        get
        {
            try
            {
                using var key = Registry.CurrentUser.OpenSubKey(RunKey);
                // If the executable has moved, the stored command no longer matches and the
                // feature reads as off.
                if (key?.GetValue(ValueName) is not string command ||
                    !string.Equals(command, Command, StringComparison.OrdinalIgnoreCase))
                    return false;
                using var approved = Registry.CurrentUser.OpenSubKey(ApprovedKey);
                // A first byte of 0x03 has its low bit set and reads as off. A first byte of 0x02,
                // or an empty or missing entry, reads as on.
                return approved?.GetValue(ValueName) is not byte[] { Length: > 0 } state || (state[0] & 1) == 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>False when the registry is unavailable (for example policy or permissions).</summary>
    public static bool Set(bool enabled)
    {
        try
        {
            using (var key = Registry.CurrentUser.CreateSubKey(RunKey))
            using (var approved = Registry.CurrentUser.OpenSubKey(ApprovedKey, writable: true))
            {
                // Drop any StartupApproved entry so a previous disable no longer applies.
                approved?.DeleteValue(ValueName, throwOnMissingValue: false);
                // CreateSubKey opens the Run key, or creates it if it is missing, so writing works
                // even on a fresh profile.
                if (enabled) key.SetValue(ValueName, Command);
                else key.DeleteValue(ValueName, throwOnMissingValue: false);
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>True when Windows start-up launched this process.</summary>
    public static bool StartedByWindows { get; } = Environment.GetCommandLineArgs().Skip(1).Contains(
        Argument, StringComparer.OrdinalIgnoreCase);
}
