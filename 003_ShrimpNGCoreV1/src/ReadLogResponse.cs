/*
 * Carries one page of log text as a repeated list of strings (field 1) together with two int64
 * values, next and size, and two bools, restarted and active, and converts it to and from protobuf
 * wire format. Every scalar follows proto3 defaults: zero or false is left off the wire, skipped
 * when merging and left out of the hash. The line list, by contrast, is always visited and grows
 * by appending. A single static codec for field 1 is used to write, size and parse lines, so those
 * three paths agree. WriteTo and MergeFrom(CodedInputStream) delegate to the IBufferMessage
 * methods, and unknown tags are kept in _unknownFields.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using scg = global::System.Collections.Generic;
namespace ShrimpNG.Core.V1 {

  /// <summary>
  /// One page of log content.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ReadLogResponse : pb::IMessage<ReadLogResponse>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser; every parse begins from a new empty response with an empty line list.
    /// </summary>
    private static readonly pb::MessageParser<ReadLogResponse> _parser = new pb::MessageParser<ReadLogResponse>(() => new ReadLogResponse());
    private pb::UnknownFieldSet? _unknownFields;
    /// <summary>Field number for the "lines" field.</summary>
    public const int LinesFieldNumber = 1;

    /// <summary>
    /// Codec for tag 10 (field 1, length-delimited), reused by InternalWriteTo, CalculateSize and
    /// InternalMergeFrom so they agree on how each line is encoded.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_lines_codec
        = pb::FieldCodec.ForString(10);
    /// <summary>
    /// Readonly and exposed without a setter, so callers add or remove lines in place; only the
    /// copy constructor swaps in a different list.
    /// </summary>
    private readonly pbc::RepeatedField<string> lines_ = new pbc::RepeatedField<string>();

    /// <summary>Field number for the "next" field.</summary>
    public const int NextFieldNumber = 2;

    /// <summary>
    /// Zero is the unset value and is never written.
    /// </summary>
    private long next_;

    /// <summary>Field number for the "size" field.</summary>
    public const int SizeFieldNumber = 3;

    private long size_;

    /// <summary>Field number for the "restarted" field.</summary>
    public const int RestartedFieldNumber = 4;

    /// <summary>
    /// False is the default and is treated as unset on the wire.
    /// </summary>
    private bool restarted_;

    /// <summary>Field number for the "active" field.</summary>
    public const int ActiveFieldNumber = 5;

    private bool active_;

    /// <summary>Protocol Buffers type information</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ReadLogResponse> Parser { get { return _parser; } }

    /// <summary>Protocol Buffers type information</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::Reflection.MessageDescriptor Descriptor {
      // Picks this message's descriptor by position 49 in the generated file descriptor's message
      // list.
      get { return global::ShrimpNG.Core.V1.CoreReflection.Descriptor.MessageTypes[49]; }
    }

    /// <summary>Protocol Buffers type information</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pb::Reflection.MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ReadLogResponse() {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ReadLogResponse(ReadLogResponse other) : this() {
      // Clone gives the copy its own list, so later edits to either message's lines do not affect
      // the other.
      lines_ = other.lines_.Clone();
      next_ = other.next_;
      size_ = other.size_;
      restarted_ = other.restarted_;
      active_ = other.active_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ReadLogResponse Clone() {
      return new ReadLogResponse(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> Lines {
      // There is no setter, so replacing the lines means changing the contents of the returned
      // collection.
      get { return lines_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long Next {
      get { return next_; }
      set {
        next_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long Size {
      get { return size_; }
      set {
        size_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Restarted {
      get { return restarted_; }
      set {
        restarted_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Active {
      get { return active_; }
      set {
        active_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object? other) {
      return Equals(other as ReadLogResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ReadLogResponse? other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Lines are compared element by element in order, so the same lines in a different order
      // make two responses unequal.
      if(!lines_.Equals(other.lines_)) return false;
      if (Next != other.Next) return false;
      if (Size != other.Size) return false;
      if (Restarted != other.Restarted) return false;
      if (Active != other.Active) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // The list is hashed unconditionally because even an empty list has a defined hash; the
      // scalars below join only when non-default.
      hash ^= lines_.GetHashCode();
      if (Next != 0L) hash ^= Next.GetHashCode();
      if (Size != 0L) hash ^= Size.GetHashCode();
      if (Restarted != false) hash ^= Restarted.GetHashCode();
      if (Active != false) hash ^= Active.GetHashCode();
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
      // Each line is written as its own tag-10 record, and an empty list writes nothing.
      lines_.WriteTo(ref output, _repeated_lines_codec);
      if (Next != 0L) {
        output.WriteRawTag(16);
        output.WriteInt64(Next);
      }
      if (Size != 0L) {
        output.WriteRawTag(24);
        output.WriteInt64(Size);
      }
      // Bools are emitted only when true, with tag 32 for restarted and tag 40 for active.
      if (Restarted != false) {
        output.WriteRawTag(32);
        output.WriteBool(Restarted);
      }
      if (Active != false) {
        output.WriteRawTag(40);
        output.WriteBool(Active);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      // Each line costs one tag byte, a length varint and its UTF-8 bytes, so lines "a" and "bc"
      // take (1+1+1) + (1+1+2) = 7 bytes.
      size += lines_.CalculateSize(_repeated_lines_codec);
      if (Next != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(Next);
      }
      if (Size != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(Size);
      }
      if (Restarted != false) {
        // Tag byte plus a one-byte bool.
        size += 1 + 1;
      }
      if (Active != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ReadLogResponse other) {
      if (other == null) {
        return;
      }
      // Lines from other are appended after the existing ones rather than replacing them, so
      // merging two pages concatenates their lines.
      lines_.Add(other.lines_);
      // Non-default values overwrite, but a zero or false in other never clears a value already
      // set here, so merging cannot turn restarted or active back off.
      if (other.Next != 0L) {
        Next = other.Next;
      }
      if (other.Size != 0L) {
        Size = other.Size;
      }
      if (other.Restarted != false) {
        Restarted = other.Restarted;
      }
      if (other.Active != false) {
        Active = other.Active;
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
        // Wire type 4 marks the end of a group, where parsing of this message stops.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // Each tag-10 record appends one line, so lines accumulate in wire order, and parsing
            // into a non-empty message adds to what it already holds.
            lines_.AddEntriesFrom(ref input, _repeated_lines_codec);
            break;
          }
          case 16: {
            // A later tag for the same scalar overwrites an earlier one.
            Next = input.ReadInt64();
            break;
          }
          case 24: {
            Size = input.ReadInt64();
            break;
          }
          case 32: {
            Restarted = input.ReadBool();
            break;
          }
          case 40: {
            Active = input.ReadBool();
            break;
          }
        }
      }
    }
  }
}

#endregion
