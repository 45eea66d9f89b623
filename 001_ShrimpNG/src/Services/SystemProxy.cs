using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace ShrimpNG.Services;

/// <summary>Points the Windows system proxy at ShrimpNG while the tunnel runs.</summary>
public static class SystemProxy
{
    /// <summary>
    /// Flags holds the PROXY_TYPE bits. Null strings mean the option was not set.
    /// </summary>
    public sealed record Settings(int Flags, string? Server, string? Bypass, string? AutoConfigUrl);

    /// <summary>
    /// This covers loopback, 10.*, 172.16-172.31 and 192.168.*. &lt;local&gt; matches plain host
    /// names without a dot.
    /// </summary>
    private const string Bypass =
        "localhost;127.*;10.*;172.16.*;172.17.*;172.18.*;172.19.*;172.20.*;172.21.*;172.22.*;" +
        "172.23.*;172.24.*;172.25.*;172.26.*;172.27.*;172.28.*;172.29.*;172.30.*;172.31.*;" +
        "192.168.*;<local>";

    // WinINet options.
    private const int InternetOptionRefresh = 37;
    private const int InternetOptionSettingsChanged = 39;
    private const int InternetOptionPerConnectionOption = 75;

    // INTERNET_PER_CONN_OPTION ids and flags.
    private const int PerConnFlags = 1;
    private const int PerConnProxyServer = 2;
    private const int PerConnProxyBypass = 3;
    private const int PerConnAutoConfigUrl = 4;
    private const int ProxyTypeDirect = 0x1;
    private const int ProxyTypeProxy = 0x2;

    // The per-connection proxy settings are stored per connection, so the NULL handle (which WinINet
    // resolves to the default LAN connection) is what makes this apply system-wide.
    [DllImport("wininet.dll", EntryPoint = "InternetQueryOptionW", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern bool InternetQueryOption(
        nint hInternet, int dwOption, ref PerConnOptionList lpBuffer, ref int lpdwBufferLength);

    [DllImport("wininet.dll", EntryPoint = "InternetSetOptionW", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern bool InternetSetOption(
        nint hInternet, int dwOption, ref PerConnOptionList lpBuffer, int dwBufferLength);

    [DllImport("wininet.dll", EntryPoint = "InternetSetOptionW", SetLastError = true)]
    private static extern bool InternetSetOption(nint hInternet, int dwOption, nint lpBuffer, int dwBufferLength);

    [DllImport("kernel32.dll")]
    private static extern nint GlobalFree(nint hMem);

    private static readonly string BackupPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "ShrimpNG", "proxy-backup.json");

    /// <summary>
    /// Enable and Restore take this lock so a concurrent Restore cannot run between the backup
    /// check and the backup write.
    /// </summary>
    private static readonly object Lock = new();

    /// <summary>Whether the system proxy is switched over and a backup of the previous settings is waiting.</summary>
    public static bool IsSet => File.Exists(BackupPath);

    /// <summary>Save the current settings and route the system proxy through us.</summary>
    public static void Enable(string host, uint port)
    {
        lock (Lock)
        {
            // Only the first backup counts - on a second write it would hold our own settings and the real ones
            // would be gone.
            if (!File.Exists(BackupPath))
            {
                var current = Query();
                Directory.CreateDirectory(Path.GetDirectoryName(BackupPath)!);
                // The backup is written before Apply switches the proxy. If the process crashes
                // while connected, the previous settings are still on disk for Restore to put
                // back.
                File.WriteAllText(BackupPath, JsonSerializer.Serialize(current));
            }

            // The flags come to 0x3: direct plus proxy. Hosts matching the bypass list still go
            // direct.
            Apply(new Settings(ProxyTypeDirect | ProxyTypeProxy, $"{host}:{port}", Bypass, null));
        }
    }

    /// <summary>Put the saved system proxy back. A no-op when nothing has been switched over.</summary>
    public static void Restore()
    {
        lock (Lock)
        {
            if (!File.Exists(BackupPath))
            {
                return;
            }

            Settings? saved = null;
            try
            {
                saved = JsonSerializer.Deserialize<Settings>(File.ReadAllText(BackupPath));
            }
            catch (JsonException)
            {
                // A corrupt backup restores to a direct connection rather than stranding the switch-over.
            }

            // The fallback sets only the direct flag (0x1) with no server, bypass or auto-config
            // URL.
            Apply(saved ?? new Settings(ProxyTypeDirect, null, null, null));
            // The backup is deleted only after Apply succeeds. If Apply throws, the file stays,
            // IsSet stays true, and a later Restore can retry.
            File.Delete(BackupPath);
        }
    }

    private static Settings Query()
    {
        // The order here fixes the indexes read back below.
        var ids = new[] { PerConnFlags, PerConnProxyServer, PerConnProxyBypass, PerConnAutoConfigUrl };
        var itemSize = Marshal.SizeOf<PerConnOption>();

        var options = Marshal.AllocHGlobal(itemSize * ids.Length);
        try
        {
            for (var i = 0; i < ids.Length; i++)
            {
                // Only the id is set. The value half stays zero until the query fills it.
                Marshal.StructureToPtr(new PerConnOption { Option = ids[i] }, options + (i * itemSize), false);
            }

            var query = new PerConnOptionList
            {
                Size = Marshal.SizeOf<PerConnOptionList>(),
                OptionCount = ids.Length,
                Options = options,
            };
            // On input this is the list size, and the query can overwrite it.
            var size = query.Size;
            if (!InternetQueryOption(nint.Zero, InternetOptionPerConnectionOption, ref query, ref size))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), "Reading the system proxy failed");
            }

            var results = new PerConnOption[ids.Length];
            for (var i = 0; i < ids.Length; i++)
            {
                results[i] = Marshal.PtrToStructure<PerConnOption>(options + (i * itemSize));
            }

            // The result order matches the ids array, so index 0 is the flags and indexes 1-3 are
            // the strings.
            return new Settings(
                results[0].IntValue,
                TakeString(results[1].StringValue),
                TakeString(results[2].StringValue),
                TakeString(results[3].StringValue));
        }
        finally
        {
            // Freeing the array does not free the strings it pointed to. TakeString already
            // released those.
            Marshal.FreeHGlobal(options);
        }
    }

    private static string? TakeString(nint value)
    {
        if (value == nint.Zero)
        {
            return null;
        }

        var text = Marshal.PtrToStringUni(value);
        // WinINet allocates the returned strings, and the caller frees them with GlobalFree. The
        // pointer is unusable after this line, so each result must pass through here exactly once.
        GlobalFree(value);
        return text;
    }

    private static void Apply(Settings settings)
    {
        var strings = new List<nint>();
        nint String(string? s)
        {
            // A null becomes an empty string, so every option always gets a valid pointer. A null
            // value restores as an empty string rather than an absent one.
            var ptr = Marshal.StringToHGlobalUni(s ?? string.Empty);
            strings.Add(ptr);
            return ptr;
        }

        var itemSize = Marshal.SizeOf<PerConnOption>();
        var options = Marshal.AllocHGlobal(itemSize * 4);
        try
        {
            Marshal.StructureToPtr(
                new PerConnOption { Option = PerConnFlags, IntValue = settings.Flags }, options, false);
            Marshal.StructureToPtr(
                new PerConnOption { Option = PerConnProxyServer, StringValue = String(settings.Server) },
                options + itemSize, false);
            Marshal.StructureToPtr(
                new PerConnOption { Option = PerConnProxyBypass, StringValue = String(settings.Bypass) },
                options + (2 * itemSize), false);
            Marshal.StructureToPtr(
                new PerConnOption { Option = PerConnAutoConfigUrl, StringValue = String(settings.AutoConfigUrl) },
                options + (3 * itemSize), false);

            var list = new PerConnOptionList
            {
                Size = Marshal.SizeOf<PerConnOptionList>(),
                OptionCount = 4,
                Options = options,
            };

            if (!InternetSetOption(nint.Zero, InternetOptionPerConnectionOption, ref list, list.Size))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), "Changing the system proxy failed");
            }

            // Tell the running applications the settings changed.
            InternetSetOption(nint.Zero, InternetOptionSettingsChanged, nint.Zero, 0);
            InternetSetOption(nint.Zero, InternetOptionRefresh, nint.Zero, 0);
        }
        finally
        {
            Marshal.FreeHGlobal(options);
            // The strings are freed only after InternetSetOption has returned.
            foreach (var ptr in strings)
            {
                Marshal.FreeHGlobal(ptr);
            }
        }
    }

    /// <summary>
    /// Explicit layout: an int id followed by a union of an int and a pointer, the union placed at an
    /// 8-byte boundary as on x64.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 16)]
    private struct PerConnOption
    {
        [FieldOffset(0)] public int Option;
        /// <summary>
        /// IntValue and StringValue overlap. Only the one that matches Option is meaningful.
        /// </summary>
        [FieldOffset(8)] public int IntValue;
        [FieldOffset(8)] public nint StringValue;
    }

    private struct PerConnOptionList
    {
        /// <summary>
        /// Size must hold the marshalled size of this struct. Both Query and Apply set it before
        /// the call.
        /// </summary>
        public int Size;
        /// <summary>
        /// Zero leaves the connection unnamed, so WinINet uses the default LAN connection.
        /// </summary>
        public nint Connection;
        public int OptionCount;
        public int OptionError;
        public nint Options;
    }
}
