// Stand-in for the ShrimpNG core service: the service log and one log a connection, in memory.
using System.Text;
using ShrimpNG.Core.V1;

namespace ShrimpCore;

public sealed class Logs
{
    // Lines handed out in one ReadLog call at the most.
    private const int Page = 500;

    private sealed class Text
    {
        private readonly List<(long Start, string Line)> _lines = [];
        public long Size { get; private set; }
        public int Count => _lines.Count;

        public void Add(string line)
        {
            _lines.Add((Size, line));
            Size += Encoding.UTF8.GetByteCount(line) + 1;
        }

        public void Clear()
        {
            _lines.Clear();
            Size = 0;
        }

        // From the byte offset on; an offset past the end means the log was cleared since.
        public ReadLogResponse Read(long offset, bool active)
        {
            var restarted = offset > Size;
            if (restarted) offset = 0;
            var lines = _lines.SkipWhile(l => l.Start < offset).Take(Page).ToList();
            var next = lines.Count == 0 ? offset : lines[^1].Start + Encoding.UTF8.GetByteCount(lines[^1].Line) + 1;
            return new ReadLogResponse { Lines = { lines.Select(l => l.Line) }, Next = next, Size = Size, Restarted = restarted, Active = active };
        }
    }

    private readonly Text _service = new();
    private readonly List<(LogSession Session, Text Text)> _sessions = [];

    public string Level { get; set; } = "info";

    private (LogSession Session, Text Text)? Active => _sessions.Count > 0 && _sessions[^1].Session.Active ? _sessions[^1] : null;

    /// <summary>A connection starts its own log; with logging off none is recorded.</summary>
    public void Begin(LogSession session)
    {
        if (Level != "off") _sessions.Add((session, new Text()));
    }

    public void End()
    {
        if (Active is not { } active) return;
        active.Session.Active = false;
        active.Session.EndedAtMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public void Write(string line)
    {
        _service.Add(line);
        if (Active is not { } active) return;
        active.Text.Add(line);
        active.Session.Records = active.Text.Count;
    }

    public LogSettings Settings() => new() { Level = Level, ServiceLogReadable = true, ServiceLogSize = _service.Size };

    /// <summary>The newest first.</summary>
    public IEnumerable<LogSession> Sessions() => _sessions.Select(s => s.Session.Clone()).Reverse();

    public ReadLogResponse? ReadSession(string id, long offset) =>
        _sessions.FirstOrDefault(s => s.Session.Id == id) is { Session: not null } found ? found.Text.Read(offset, found.Session.Active) : null;

    public ReadLogResponse ReadService(long offset) => _service.Read(offset, active: true);

    /// <summary>Every session but the running one.</summary>
    public void ClearSessions() => _sessions.RemoveAll(s => !s.Session.Active);

    public void ClearService() => _service.Clear();
}
