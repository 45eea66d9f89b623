/*
 * Models a paginated read request whose target is chosen by a oneof of a string session_id (field
 * 1) or a bool service (field 2), next to an independent int64 offset (field 3), and converts it
 * to and from protobuf wire format. The oneof lives in log_ and logCase_, which every setter,
 * getter, comparison and writer consults, so selecting one member discards the other. offset_ is
 * an ordinary scalar with proto3 defaults: zero is never written and never overrides anything on
 * merge. WriteTo and MergeFrom(CodedInputStream) delegate to the IBufferMessage methods, and
 * CalculateSize mirrors InternalWriteTo byte for byte. Unrecognised tags are retained in
 * _unknownFields.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using scg = global::System.Collections.Generic;
namespace ShrimpNG.Core.V1 {

  /// <summary>
  /// Log archive reading request (paginated).  Presence of `session_id` or
  /// `service` selects the log type.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ReadLogRequest : pb::IMessage<ReadLogRequest>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Single shared parser; each parse starts from a newly constructed empty request.
    /// </summary>
    private static readonly pb::MessageParser<ReadLogRequest> _parser = new pb::MessageParser<ReadLogRequest>(() => new ReadLogRequest());
    private pb::UnknownFieldSet? _unknownFields;
    /// <summary>Field number for the "session_id" field.</summary>
    public const int SessionIdFieldNumber = 1;

    /// <summary>Field number for the "service" field.</summary>
    public const int ServiceFieldNumber = 2;

    /// <summary>Field number for the "offset" field.</summary>
    public const int OffsetFieldNumber = 3;

    /// <summary>
    /// Zero counts as unset: a zero offset is skipped when writing, sizing and merging, so it
    /// cannot be told apart from an absent one.
    /// </summary>
    private long offset_;

    /// <summary>
    /// Holds a string for SessionId or a boxed bool for Service, matching logCase_; the getters
    /// cast it to the type that the case implies.
    /// </summary>
    private object? log_;
    /// <summary>Enum of possible cases for the "log" oneof.</summary>
    public enum LogOneofCase {
      None = 0,
      SessionId = 1,
      Service = 2,
    }
    /// <summary>
    /// A new request selects neither member, so SessionId reads as empty and Service reads as
    /// false.
    /// </summary>
    private LogOneofCase logCase_ = LogOneofCase.None;

    /// <summary>Protocol Buffers type information</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ReadLogRequest> Parser { get { return _parser; } }

    /// <summary>Protocol Buffers type information</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::Reflection.MessageDescriptor Descriptor {
      // Picks this message's descriptor by position 48 in the generated file descriptor's message
      // list.
      get { return global::ShrimpNG.Core.V1.CoreReflection.Descriptor.MessageTypes[48]; }
    }

    /// <summary>Protocol Buffers type information</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pb::Reflection.MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ReadLogRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ReadLogRequest(ReadLogRequest other) : this() {
      // The offset is copied as a raw field, while the oneof is copied through the setters so its
      // case follows the value.
      offset_ = other.offset_;
      switch (other.LogCase) {
        case LogOneofCase.SessionId:
          SessionId = other.SessionId;
          break;
        case LogOneofCase.Service:
          Service = other.Service;
          break;
      }
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ReadLogRequest Clone() {
      return new ReadLogRequest(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string SessionId {
      // Yields the empty string when service or nothing is selected; HasSessionId tells that apart
      // from an id that was set to empty.
      get { return HasSessionId ? (string) log_! : ""; }
      set {
        // Null is rejected with an exception before anything changes, so log_ never holds null
        // while the case is SessionId; an empty string is accepted and still selects this member.
        log_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        logCase_ = LogOneofCase.SessionId;
      }
    }
    /// <summary>Gets whether the "session_id" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasSessionId {
      get { return logCase_ == LogOneofCase.SessionId; }
    }
    /// <summary>Clears the value of the "log" oneof if it's currently set to "session_id"</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearSessionId() {
      if (HasSessionId) {
        ClearLog();
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Service {
      get { return HasService ? (bool) log_! : false; }
      set {
        // Selecting service, even with false, replaces a stored session id.
        log_ = value;
        logCase_ = LogOneofCase.Service;
      }
    }
    /// <summary>Gets whether the "service" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasService {
      get { return logCase_ == LogOneofCase.Service; }
    }
    /// <summary>Clears the value of the "log" oneof if it's currently set to "service"</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearService() {
      if (HasService) {
        ClearLog();
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long Offset {
      get { return offset_; }
      set {
        offset_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public LogOneofCase LogCase {
      get { return logCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearLog() {
      logCase_ = LogOneofCase.None;
      log_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object? other) {
      return Equals(other as ReadLogRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ReadLogRequest? other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Getter values alone would equate an unset request with one holding session_id "" or
      // service false; the LogCase check below catches that case.
      if (SessionId != other.SessionId) return false;
      if (Service != other.Service) return false;
      if (Offset != other.Offset) return false;
      if (LogCase != other.LogCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // The id's string hash is mixed in only while that member is selected.
      if (HasSessionId) hash ^= SessionId.GetHashCode();
      if (HasService) hash ^= Service.GetHashCode();
      if (Offset != 0L) hash ^= Offset.GetHashCode();
      // Including the case keeps a request with service false (1 ^ 0 ^ 2 = 3) from hashing like an
      // empty one (1).
      hash ^= (int) logCase_;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (HasSessionId) {
        // Tag 10 is field 1 with length-delimited wire type (1 << 3 | 2), followed by the UTF-8
        // byte length and the bytes.
        output.WriteRawTag(10);
        output.WriteString(SessionId);
      }
      if (HasService) {
        output.WriteRawTag(16);
        output.WriteBool(Service);
      }
      // The offset is written only when non-zero, using tag 24 (field 3, varint).
      if (Offset != 0L) {
        output.WriteRawTag(24);
        output.WriteInt64(Offset);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (HasSessionId) {
        // Tag byte plus length prefix plus UTF-8 bytes: an id of "abc" costs 1 + (1 + 3) = 5
        // bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SessionId);
      }
      if (HasService) {
        size += 1 + 1;
      }
      if (Offset != 0L) {
        // A varint grows with magnitude: offset 300 needs 2 bytes, or 3 with the tag, and any
        // negative value takes 10 bytes.
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(Offset);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ReadLogRequest other) {
      if (other == null) {
        return;
      }
      // A zero offset in other leaves this offset unchanged, so merging can never reset it to
      // zero.
      if (other.Offset != 0L) {
        Offset = other.Offset;
      }
      // A selected member in other replaces this oneof; case None in other keeps the current
      // selection.
      switch (other.LogCase) {
        case LogOneofCase.SessionId:
          SessionId = other.SessionId;
          break;
        case LogOneofCase.Service:
          Service = other.Service;
          break;
      }

      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        // Wire type 4 is an end-group marker, which ends parsing of this message when it is read
        // as a group.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // Tags for unknown fields, or known field numbers with an unexpected wire type, are
            // kept rather than dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // Competing or repeated oneof tags resolve to the last one read, because each setter
          // overwrites the selection.
          case 10: {
            SessionId = input.ReadString();
            break;
          }
          case 16: {
            Service = input.ReadBool();
            break;
          }
          case 24: {
            // A later offset tag overwrites an earlier one.
            Offset = input.ReadInt64();
            break;
          }
        }
      }
    }
  }
}

#endregion
