/*
 * Holds a request whose only payload is a two-member oneof of booleans, sessions (field 1) or
 * service (field 2), and converts it to and from the protobuf wire format. The private pair log_
 * and logCase_ carry the oneof: each setter stores the boxed bool and switches the case, so
 * setting one member silently drops the other. Every reader, including the getters, Equals,
 * hashing, writing and sizing, branches on logCase_. WriteTo and MergeFrom(CodedInputStream) hand
 * off to the IBufferMessage methods below, and CalculateSize must count exactly the bytes
 * InternalWriteTo emits. Tags that match neither field are kept in _unknownFields and written back
 * out.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using scg = global::System.Collections.Generic;
namespace ShrimpNG.Core.V1 {

  /// <summary>
  /// Clear logs request.  Set exactly one of `sessions` or `service`.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ClearLogRequest : pb::IMessage<ClearLogRequest>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser whose factory builds a fresh empty message for each parse, so parsed instances
    /// never share state.
    /// </summary>
    private static readonly pb::MessageParser<ClearLogRequest> _parser = new pb::MessageParser<ClearLogRequest>(() => new ClearLogRequest());
    /// <summary>
    /// Stays null until a tag with an unrecognised field number is read or merged in; each reader
    /// checks for null before using it.
    /// </summary>
    private pb::UnknownFieldSet? _unknownFields;
    /// <summary>Field number for the "sessions" field.</summary>
    public const int SessionsFieldNumber = 1;

    /// <summary>Field number for the "service" field.</summary>
    public const int ServiceFieldNumber = 2;

    /// <summary>
    /// Boxed bool of whichever member is selected; it only has meaning while logCase_ is not None,
    /// and ClearLog resets it to null.
    /// </summary>
    private object? log_;
    /// <summary>Enum of possible cases for the "log" oneof.</summary>
    public enum LogOneofCase {
      None = 0,
      Sessions = 1,
      Service = 2,
    }
    /// <summary>
    /// Starts at None, so a new message has neither member set and both bool getters return false.
    /// </summary>
    private LogOneofCase logCase_ = LogOneofCase.None;

    /// <summary>Protocol Buffers type information</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ClearLogRequest> Parser { get { return _parser; } }

    /// <summary>Protocol Buffers type information</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::Reflection.MessageDescriptor Descriptor {
      // Picks this message's descriptor by position 50 in the generated file descriptor's message
      // list, so the index is tied to the order of messages there.
      get { return global::ShrimpNG.Core.V1.CoreReflection.Descriptor.MessageTypes[50]; }
    }

    /// <summary>Protocol Buffers type information</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pb::Reflection.MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClearLogRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClearLogRequest(ClearLogRequest other) : this() {
      // Copies through the public setters so the case travels with the value; a source whose case
      // is None leaves the new copy at None.
      switch (other.LogCase) {
        case LogOneofCase.Sessions:
          Sessions = other.Sessions;
          break;
        case LogOneofCase.Service:
          Service = other.Service;
          break;
      }
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClearLogRequest Clone() {
      return new ClearLogRequest(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Sessions {
      // Returns the default false when the other member or nothing is selected, so false alone
      // cannot tell unset from explicitly false; HasSessions makes that distinction.
      get { return HasSessions ? (bool) log_! : false; }
      set {
        // Assigning any value, false included, selects this member and discards a service value
        // set earlier.
        log_ = value;
        logCase_ = LogOneofCase.Sessions;
      }
    }
    /// <summary>Gets whether the "sessions" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasSessions {
      get { return logCase_ == LogOneofCase.Sessions; }
    }
    /// <summary>Clears the value of the "log" oneof if it's currently set to "sessions"</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearSessions() {
      // Does nothing while service is the selected member, so clearing the wrong member never
      // drops the other's value.
      if (HasSessions) {
        ClearLog();
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Service {
      get { return HasService ? (bool) log_! : false; }
      set {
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
      return Equals(other as ClearLogRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ClearLogRequest? other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Unset getters read false, so these value checks alone would equate an empty message with
      // one holding an explicit false; the LogCase check below separates them.
      if (Sessions != other.Sessions) return false;
      if (Service != other.Service) return false;
      if (LogCase != other.LogCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (HasSessions) hash ^= Sessions.GetHashCode();
      if (HasService) hash ^= Service.GetHashCode();
      // Mixing in the case makes presence count: with service set to false the hash is 1 ^ 0 ^ 2 =
      // 3, while an empty message hashes to 1.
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
      if (HasSessions) {
        // Tag 8 is field 1 with varint wire type (1 << 3 | 0); the bool is written even when false
        // because presence comes from the oneof case, not from the value.
        output.WriteRawTag(8);
        output.WriteBool(Sessions);
      }
      if (HasService) {
        // Tag 16 is field 2 with varint wire type (2 << 3 | 0).
        output.WriteRawTag(16);
        output.WriteBool(Service);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (HasSessions) {
        // One byte for the tag plus one byte for the bool varint; this must match what
        // InternalWriteTo emits for the same field.
        size += 1 + 1;
      }
      if (HasService) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ClearLogRequest other) {
      if (other == null) {
        return;
      }
      // Only a member set on other overwrites this message's oneof; when other's case is None the
      // current selection is kept.
      switch (other.LogCase) {
        case LogOneofCase.Sessions:
          Sessions = other.Sessions;
          break;
        case LogOneofCase.Service:
          Service = other.Service;
          break;
      }

      // Unknown fields from both messages are combined rather than replaced.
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
        // Wire type 4 marks the end of a group, so reading stops here when this message is being
        // parsed as a group.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // Unrecognised tags, including a known field number that arrives with a different wire
            // type, are preserved instead of rejected.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // If both tags appear in one input, the one read last wins, because each setter replaces
          // the oneof selection.
          case 8: {
            Sessions = input.ReadBool();
            break;
          }
          case 16: {
            Service = input.ReadBool();
            break;
          }
        }
      }
    }
  }
}

#endregion
