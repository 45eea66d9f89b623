/*
 * Copies the pixels of every display monitor through GDI and reads QR codes out of those copies
 * with ZXing. The public Capture takes one screen device context, asks Monitors for each monitor's
 * rectangle, and has the private overload copy that rectangle into a memory bitmap and read it
 * back as 32-bit top-down rows. Decode then turns each Shot into a luminance source and collects
 * the distinct non-blank texts in the order they are first found. The screen context is released
 * once all monitors are done, and each monitor's GDI objects are freed before the next monitor is
 * copied.
 */
using System.Runtime.InteropServices;
using ZXing;
using ZXing.Common;

namespace ShrimpNG.Services;

// Finds a subscription QR code on any visible monitor.
public static class ScreenQr
{
    /// <summary>
    /// Pixels holds Width * Height * 4 bytes as top-down rows in blue, green, red, unused order,
    /// which is the layout Decode declares as BGR32.
    /// </summary>
    public sealed record Shot(byte[] Pixels, int Width, int Height);

    public static readonly TimeSpan HideDelay = TimeSpan.FromMilliseconds(300);

    /// <summary>
    /// With no device context and no clip rectangle, every monitor is reported to the callback,
    /// each with its rectangle in virtual-screen coordinates.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern bool EnumDisplayMonitors(
        nint dc,
        nint clip,
        MonitorEnumProc callback,
        nint data);

    [DllImport("user32.dll")]
    private static extern nint GetDC(nint window);

    [DllImport("user32.dll")]
    private static extern int ReleaseDC(nint window, nint dc);

    [DllImport("gdi32.dll")]
    private static extern nint CreateCompatibleDC(nint dc);

    [DllImport("gdi32.dll")]
    private static extern nint CreateCompatibleBitmap(nint dc, int width, int height);

    [DllImport("gdi32.dll")]
    private static extern nint SelectObject(nint dc, nint gdiObject);

    [DllImport("gdi32.dll")]
    private static extern bool BitBlt(
        nint destination,
        int x,
        int y,
        int width,
        int height,
        nint source,
        int sourceX,
        int sourceY,
        uint rop);

    [DllImport("gdi32.dll")]
    private static extern int GetDIBits(
        nint dc,
        nint bitmap,
        uint start,
        uint lines,
        [Out] byte[] bits,
        ref BITMAPINFO info,
        uint usage);

    [DllImport("gdi32.dll")]
    private static extern bool DeleteObject(nint gdiObject);

    [DllImport("gdi32.dll")]
    private static extern bool DeleteDC(nint dc);

    /// <summary>
    /// Returns one Shot per monitor whose copy succeeded, in enumeration order; a monitor that
    /// fails is left out, and the list is empty when no screen context can be obtained.
    /// </summary>
    public static List<Shot> Capture()
    {
        var shots = new List<Shot>();
        // A null window handle gives a context for the whole screen, so one context can serve as
        // the copy source for all monitors.
        var screen = GetDC(nint.Zero);
        if (screen == nint.Zero)
            return shots;

        try
        {
            foreach (var area in Monitors())
            {
                var shot = Capture(screen, area);
                if (shot != null)
                    shots.Add(shot);
            }
        }
        finally
        {
            ReleaseDC(nint.Zero, screen);
        }

        return shots;
    }

    public static List<string> Decode(IEnumerable<Shot> shots)
    {
        // Only QR codes are searched for; TryHarder spends more time per image, TryInverted also
        // tries light-on-dark codes, and images are not rotated.
        var reader = new BarcodeReaderGeneric
        {
            AutoRotate = false,
            Options = new DecodingOptions
            {
                PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE },
                TryHarder = true,
                TryInverted = true
            }
        };

        var links = new List<string>();
        foreach (var shot in shots)
        {
            var source = new RGBLuminanceSource(
                shot.Pixels,
                shot.Width,
                shot.Height,
                RGBLuminanceSource.BitmapFormat.BGR32);
            // DecodeMultiple gives null when it finds no code, so an empty array stands in and the
            // loop simply adds nothing.
            var results = reader.DecodeMultiple(source) ?? Array.Empty<Result>();
            foreach (var result in results)
            {
                // Texts are deduplicated by exact match across all shots, so a code visible on two
                // monitors is returned once.
                if (!string.IsNullOrWhiteSpace(result.Text) && !links.Contains(result.Text))
                    links.Add(result.Text);
            }
        }

        return links;
    }

    private static List<RECT> Monitors()
    {
        var monitors = new List<RECT>();
        // The callback runs before EnumDisplayMonitors returns and returns true so that
        // enumeration goes on to the next monitor.
        EnumDisplayMonitors(nint.Zero, nint.Zero, (_, _, ref rect, _) =>
        {
            monitors.Add(rect);
            return true;
        }, nint.Zero);
        return monitors;
    }

    private static Shot? Capture(nint screen, RECT area)
    {
        // Monitor rectangles can have negative origins; a monitor from Left -1920 to Right 0 is
        // 1920 pixels wide, and an empty or inverted rectangle is skipped.
        var width = area.Right - area.Left;
        var height = area.Bottom - area.Top;
        if (width <= 0 || height <= 0)
            return null;

        var memory = CreateCompatibleDC(screen);
        var bitmap = CreateCompatibleBitmap(screen, width, height);
        try
        {
            if (memory == nint.Zero || bitmap == nint.Zero)
                return null;

            // The bitmap must be selected into the memory context for BitBlt to draw into it, and
            // must be selected out again before GetDIBits reads it.
            var previous = SelectObject(memory, bitmap);
            // Source offsets are the monitor's virtual-screen origin; CAPTUREBLT also includes
            // layered windows in the copy.
            var copied = BitBlt(
                memory,
                0,
                0,
                width,
                height,
                screen,
                area.Left,
                area.Top,
                SRCCOPY | CAPTUREBLT);
            SelectObject(memory, previous);

            if (!copied)
                return null;

            // A negative height asks for top-down rows, so row 0 is the top of the monitor; BI_RGB
            // at 32 bits per pixel gives uncompressed four-byte pixels.
            var info = new BITMAPINFO
            {
                Header = new BITMAPINFOHEADER
                {
                    Size = (uint)Marshal.SizeOf<BITMAPINFOHEADER>(),
                    Width = width,
                    Height = -height,
                    Planes = 1,
                    BitCount = 32,
                    Compression = BI_RGB
                }
            };
            // Four bytes per pixel: a 1920 by 1080 monitor needs 8,294,400 bytes.
            var pixels = new byte[width * height * 4];
            var lines = GetDIBits(memory, bitmap, 0, (uint)height, pixels, ref info, DIB_RGB_COLORS);
            // GetDIBits returns the number of rows copied; anything short of the full height is
            // treated as a failed capture.
            return lines == height ? new Shot(pixels, width, height) : null;
        }
        finally
        {
            // The cleanup runs on every exit after creation, including the early null returns, and
            // frees whichever of the two objects was created.
            if (bitmap != nint.Zero)
                DeleteObject(bitmap);
            if (memory != nint.Zero)
                DeleteDC(memory);
        }
    }

    private delegate bool MonitorEnumProc(nint monitor, nint dc, ref RECT rect, nint data);

    private struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    private const uint SRCCOPY = 0x00CC0020;
    private const uint CAPTUREBLT = 0x40000000;
    private const uint BI_RGB = 0;
    private const uint DIB_RGB_COLORS = 0;

    /// <summary>
    /// Field order follows the Win32 bitmap header; only size, dimensions, planes, bit count and
    /// compression are set, and the rest stay zero.
    /// </summary>
    private struct BITMAPINFOHEADER
    {
        public uint Size;
        public int Width;
        public int Height;
        public ushort Planes;
        public ushort BitCount;
        public uint Compression;
        public uint SizeImage;
        public int XPelsPerMeter;
        public int YPelsPerMeter;
        public uint ClrUsed;
        public uint ClrImportant;
    }

    private struct BITMAPINFO
    {
        public BITMAPINFOHEADER Header;
        /// <summary>
        /// The three colour slots give the structure room past the header, matching the Win32
        /// BITMAPINFO, which is followed by a colour table.
        /// </summary>
        public uint Color0;
        public uint Color1;
        public uint Color2;
    }
}
