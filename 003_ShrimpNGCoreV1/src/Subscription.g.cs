#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ShrimpNG.Core.V1 {

  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class Subscription : pb::IMessage<Subscription>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<Subscription> _parser = new pb::MessageParser<Subscription>(() => new Subscription());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<Subscription> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::ShrimpNG.Core.V1.CoreReflection.Descriptor.MessageTypes[13]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Subscription() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Subscription(Subscription other) : this() {
      id_ = other.id_;
      url_ = other.url_;
      name_ = other.name_;
      updatedAtMs_ = other.updatedAtMs_;
      lastError_ = other.lastError_;
      serverCount_ = other.serverCount_;
      upload_ = other.upload_;
      download_ = other.download_;
      total_ = other.total_;
      expireAtMs_ = other.expireAtMs_;
      updateIntervalMinutes_ = other.updateIntervalMinutes_;
      supportUrl_ = other.supportUrl_;
      webPageUrl_ = other.webPageUrl_;
      announce_ = other.announce_;
      lastFailure_ = other.lastFailure_ != null ? other.lastFailure_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Subscription Clone() {
      return new Subscription(this);
    }

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 1;
    private string id_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Id {
      get { return id_; }
      set {
        id_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "url" field.</summary>
    public const int UrlFieldNumber = 2;
    private string url_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Url {
      get { return url_; }
      set {
        url_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "name" field.</summary>
    public const int NameFieldNumber = 3;
    private string name_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Name {
      get { return name_; }
      set {
        name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "updatedAtMs" field.</summary>
    public const int UpdatedAtMsFieldNumber = 4;
    private long updatedAtMs_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long UpdatedAtMs {
      get { return updatedAtMs_; }
      set {
        updatedAtMs_ = value;
      }
    }

    /// <summary>Field number for the "lastError" field.</summary>
    public const int LastErrorFieldNumber = 5;
    private string lastError_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string LastError {
      get { return lastError_; }
      set {
        lastError_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "serverCount" field.</summary>
    public const int ServerCountFieldNumber = 6;
    private int serverCount_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int ServerCount {
      get { return serverCount_; }
      set {
        serverCount_ = value;
      }
    }

    /// <summary>Field number for the "upload" field.</summary>
    public const int UploadFieldNumber = 7;
    private long upload_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long Upload {
      get { return upload_; }
      set {
        upload_ = value;
      }
    }

    /// <summary>Field number for the "download" field.</summary>
    public const int DownloadFieldNumber = 8;
    private long download_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long Download {
      get { return download_; }
      set {
        download_ = value;
      }
    }

    /// <summary>Field number for the "total" field.</summary>
    public const int TotalFieldNumber = 9;
    private long total_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long Total {
      get { return total_; }
      set {
        total_ = value;
      }
    }

    /// <summary>Field number for the "expireAtMs" field.</summary>
    public const int ExpireAtMsFieldNumber = 10;
    private long expireAtMs_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long ExpireAtMs {
      get { return expireAtMs_; }
      set {
        expireAtMs_ = value;
      }
    }

    /// <summary>Field number for the "updateIntervalMinutes" field.</summary>
    public const int UpdateIntervalMinutesFieldNumber = 11;
    private int updateIntervalMinutes_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int UpdateIntervalMinutes {
      get { return updateIntervalMinutes_; }
      set {
        updateIntervalMinutes_ = value;
      }
    }

    /// <summary>Field number for the "supportUrl" field.</summary>
    public const int SupportUrlFieldNumber = 12;
    private string supportUrl_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string SupportUrl {
      get { return supportUrl_; }
      set {
        supportUrl_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "webPageUrl" field.</summary>
    public const int WebPageUrlFieldNumber = 13;
    private string webPageUrl_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string WebPageUrl {
      get { return webPageUrl_; }
      set {
        webPageUrl_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "announce" field.</summary>
    public const int AnnounceFieldNumber = 14;
    private string announce_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Announce {
      get { return announce_; }
      set {
        announce_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "lastFailure" field.</summary>
    public const int LastFailureFieldNumber = 15;
    private global::ShrimpNG.Core.V1.FetchFailure lastFailure_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ShrimpNG.Core.V1.FetchFailure LastFailure {
      get { return lastFailure_; }
      set {
        lastFailure_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as Subscription);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(Subscription other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Id != other.Id) return false;
      if (Url != other.Url) return false;
      if (Name != other.Name) return false;
      if (UpdatedAtMs != other.UpdatedAtMs) return false;
      if (LastError != other.LastError) return false;
      if (ServerCount != other.ServerCount) return false;
      if (Upload != other.Upload) return false;
      if (Download != other.Download) return false;
      if (Total != other.Total) return false;
      if (ExpireAtMs != other.ExpireAtMs) return false;
      if (UpdateIntervalMinutes != other.UpdateIntervalMinutes) return false;
      if (SupportUrl != other.SupportUrl) return false;
      if (WebPageUrl != other.WebPageUrl) return false;
      if (Announce != other.Announce) return false;
      if (!object.Equals(LastFailure, other.LastFailure)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Id.Length != 0) hash ^= Id.GetHashCode();
      if (Url.Length != 0) hash ^= Url.GetHashCode();
      if (Name.Length != 0) hash ^= Name.GetHashCode();
      if (UpdatedAtMs != 0L) hash ^= UpdatedAtMs.GetHashCode();
      if (LastError.Length != 0) hash ^= LastError.GetHashCode();
      if (ServerCount != 0) hash ^= ServerCount.GetHashCode();
      if (Upload != 0L) hash ^= Upload.GetHashCode();
      if (Download != 0L) hash ^= Download.GetHashCode();
      if (Total != 0L) hash ^= Total.GetHashCode();
      if (ExpireAtMs != 0L) hash ^= ExpireAtMs.GetHashCode();
      if (UpdateIntervalMinutes != 0) hash ^= UpdateIntervalMinutes.GetHashCode();
      if (SupportUrl.Length != 0) hash ^= SupportUrl.GetHashCode();
      if (WebPageUrl.Length != 0) hash ^= WebPageUrl.GetHashCode();
      if (Announce.Length != 0) hash ^= Announce.GetHashCode();
      if (lastFailure_ != null) hash ^= LastFailure.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Id.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Id);
      }
      if (Url.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Url);
      }
      if (Name.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Name);
      }
      if (UpdatedAtMs != 0L) {
        output.WriteRawTag(32);
        output.WriteInt64(UpdatedAtMs);
      }
      if (LastError.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(LastError);
      }
      if (ServerCount != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(ServerCount);
      }
      if (Upload != 0L) {
        output.WriteRawTag(56);
        output.WriteInt64(Upload);
      }
      if (Download != 0L) {
        output.WriteRawTag(64);
        output.WriteInt64(Download);
      }
      if (Total != 0L) {
        output.WriteRawTag(72);
        output.WriteInt64(Total);
      }
      if (ExpireAtMs != 0L) {
        output.WriteRawTag(80);
        output.WriteInt64(ExpireAtMs);
      }
      if (UpdateIntervalMinutes != 0) {
        output.WriteRawTag(88);
        output.WriteInt32(UpdateIntervalMinutes);
      }
      if (SupportUrl.Length != 0) {
        output.WriteRawTag(98);
        output.WriteString(SupportUrl);
      }
      if (WebPageUrl.Length != 0) {
        output.WriteRawTag(106);
        output.WriteString(WebPageUrl);
      }
      if (Announce.Length != 0) {
        output.WriteRawTag(114);
        output.WriteString(Announce);
      }
      if (lastFailure_ != null) {
        output.WriteRawTag(122);
        output.WriteMessage(LastFailure);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Id.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Id);
      }
      if (Url.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Url);
      }
      if (Name.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
      }
      if (UpdatedAtMs != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(UpdatedAtMs);
      }
      if (LastError.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LastError);
      }
      if (ServerCount != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(ServerCount);
      }
      if (Upload != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(Upload);
      }
      if (Download != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(Download);
      }
      if (Total != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(Total);
      }
      if (ExpireAtMs != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(ExpireAtMs);
      }
      if (UpdateIntervalMinutes != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(UpdateIntervalMinutes);
      }
      if (SupportUrl.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SupportUrl);
      }
      if (WebPageUrl.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(WebPageUrl);
      }
      if (Announce.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Announce);
      }
      if (lastFailure_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(LastFailure);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(Subscription other) {
      if (other == null) {
        return;
      }
      if (other.Id.Length != 0) {
        Id = other.Id;
      }
      if (other.Url.Length != 0) {
        Url = other.Url;
      }
      if (other.Name.Length != 0) {
        Name = other.Name;
      }
      if (other.UpdatedAtMs != 0L) {
        UpdatedAtMs = other.UpdatedAtMs;
      }
      if (other.LastError.Length != 0) {
        LastError = other.LastError;
      }
      if (other.ServerCount != 0) {
        ServerCount = other.ServerCount;
      }
      if (other.Upload != 0L) {
        Upload = other.Upload;
      }
      if (other.Download != 0L) {
        Download = other.Download;
      }
      if (other.Total != 0L) {
        Total = other.Total;
      }
      if (other.ExpireAtMs != 0L) {
        ExpireAtMs = other.ExpireAtMs;
      }
      if (other.UpdateIntervalMinutes != 0) {
        UpdateIntervalMinutes = other.UpdateIntervalMinutes;
      }
      if (other.SupportUrl.Length != 0) {
        SupportUrl = other.SupportUrl;
      }
      if (other.WebPageUrl.Length != 0) {
        WebPageUrl = other.WebPageUrl;
      }
      if (other.Announce.Length != 0) {
        Announce = other.Announce;
      }
      if (other.lastFailure_ != null) {
        if (lastFailure_ == null) {
          LastFailure = new global::ShrimpNG.Core.V1.FetchFailure();
        }
        LastFailure.MergeFrom(other.LastFailure);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0)
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      } else {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            Id = input.ReadString();
            break;
          }
          case 18: {
            Url = input.ReadString();
            break;
          }
          case 26: {
            Name = input.ReadString();
            break;
          }
          case 32: {
            UpdatedAtMs = input.ReadInt64();
            break;
          }
          case 42: {
            LastError = input.ReadString();
            break;
          }
          case 48: {
            ServerCount = input.ReadInt32();
            break;
          }
          case 56: {
            Upload = input.ReadInt64();
            break;
          }
          case 64: {
            Download = input.ReadInt64();
            break;
          }
          case 72: {
            Total = input.ReadInt64();
            break;
          }
          case 80: {
            ExpireAtMs = input.ReadInt64();
            break;
          }
          case 88: {
            UpdateIntervalMinutes = input.ReadInt32();
            break;
          }
          case 98: {
            SupportUrl = input.ReadString();
            break;
          }
          case 106: {
            WebPageUrl = input.ReadString();
            break;
          }
          case 114: {
            Announce = input.ReadString();
            break;
          }
          case 122: {
            if (lastFailure_ == null) {
              LastFailure = new global::ShrimpNG.Core.V1.FetchFailure();
            }
            input.ReadMessage(LastFailure);
            break;
          }
        }
      }
    }

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class FetchFailure : pb::IMessage<FetchFailure>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<FetchFailure> _parser = new pb::MessageParser<FetchFailure>(() => new FetchFailure());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<FetchFailure> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::ShrimpNG.Core.V1.CoreReflection.Descriptor.MessageTypes[14]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public FetchFailure() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public FetchFailure(FetchFailure other) : this() {
      reason_ = other.reason_;
      httpStatus_ = other.httpStatus_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public FetchFailure Clone() {
      return new FetchFailure(this);
    }

    /// <summary>Field number for the "reason" field.</summary>
    public const int ReasonFieldNumber = 1;
    private global::ShrimpNG.Core.V1.FetchReason reason_ = global::ShrimpNG.Core.V1.FetchReason.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ShrimpNG.Core.V1.FetchReason Reason {
      get { return reason_; }
      set {
        reason_ = value;
      }
    }

    /// <summary>Field number for the "httpStatus" field.</summary>
    public const int HttpStatusFieldNumber = 2;
    private int httpStatus_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int HttpStatus {
      get { return httpStatus_; }
      set {
        httpStatus_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as FetchFailure);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(FetchFailure other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Reason != other.Reason) return false;
      if (HttpStatus != other.HttpStatus) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Reason != global::ShrimpNG.Core.V1.FetchReason.Unspecified) hash ^= Reason.GetHashCode();
      if (HttpStatus != 0) hash ^= HttpStatus.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Reason != global::ShrimpNG.Core.V1.FetchReason.Unspecified) {
        output.WriteRawTag(8);
        output.WriteEnum((int) Reason);
      }
      if (HttpStatus != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(HttpStatus);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Reason != global::ShrimpNG.Core.V1.FetchReason.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Reason);
      }
      if (HttpStatus != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(HttpStatus);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(FetchFailure other) {
      if (other == null) {
        return;
      }
      if (other.Reason != global::ShrimpNG.Core.V1.FetchReason.Unspecified) {
        Reason = other.Reason;
      }
      if (other.HttpStatus != 0) {
        HttpStatus = other.HttpStatus;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0)
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      } else {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            Reason = (global::ShrimpNG.Core.V1.FetchReason) input.ReadEnum();
            break;
          }
          case 16: {
            HttpStatus = input.ReadInt32();
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
