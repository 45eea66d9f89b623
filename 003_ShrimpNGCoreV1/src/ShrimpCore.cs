/*
 * Defines the enumerations that the core's Protocol Buffers messages use for subscriptions, geo
 * data, latency, traffic capture, routing, connection state and chaining. Each member carries its
 * schema name through OriginalName, which Google.Protobuf reflection and its JSON formatter use
 * instead of the C# member name. Every enum starts with Unspecified at zero, the value a proto3
 * field reads as when unset. The integers are the values written to serialized messages.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ShrimpNG.Core.V1 {

  #region Enums
  /// <summary>Which VPN core a subscription profile is written for.</summary>
  public enum CoreEngine {
    /// <summary>
    /// A message that never set its engine reads back as Unspecified, not as either named core.
    /// </summary>
    [pbr::OriginalName("CORE_ENGINE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("CORE_ENGINE_RYNET")] Rynet = 1,
    [pbr::OriginalName("CORE_ENGINE_XRAY")] Xray = 2,
  }

  /// <summary>Why a subscription fetch failed.</summary>
  public enum FetchReason {
    /// <summary>
    /// A parsed message with the reason field absent yields Unspecified, so it can't be told apart
    /// from a reason that was never written.
    /// </summary>
    [pbr::OriginalName("FETCH_REASON_UNSPECIFIED")] Unspecified = 0,
    /// <summary>No internet</summary>
    [pbr::OriginalName("FETCH_REASON_OFFLINE")] Offline = 1,
    /// <summary>
    /// The numbers go on the wire, not the C# names, so renumbering or inserting a reason would
    /// make older stored or sent messages decode to a different reason.
    /// </summary>
    [pbr::OriginalName("FETCH_REASON_HOST_NOT_FOUND")] HostNotFound = 2,
    [pbr::OriginalName("FETCH_REASON_REFUSED")] Refused = 3,
    [pbr::OriginalName("FETCH_REASON_UNREACHABLE")] Unreachable = 4,
    [pbr::OriginalName("FETCH_REASON_TIMEOUT")] Timeout = 5,
    [pbr::OriginalName("FETCH_REASON_CONNECTION_LOST")] ConnectionLost = 6,
    [pbr::OriginalName("FETCH_REASON_TLS")] Tls = 7,
    [pbr::OriginalName("FETCH_REASON_CERTIFICATE")] Certificate = 8,
    [pbr::OriginalName("FETCH_REASON_HTTP_STATUS")] HttpStatus = 9,
    [pbr::OriginalName("FETCH_REASON_EMPTY")] Empty = 10,
    [pbr::OriginalName("FETCH_REASON_TOO_LARGE")] TooLarge = 11,
    [pbr::OriginalName("FETCH_REASON_INSECURE_URL")] InsecureUrl = 12,
    [pbr::OriginalName("FETCH_REASON_INVALID_URL")] InvalidUrl = 13,
    /// <summary>
    /// A number above 14 from a peer with a larger schema still parses: Google.Protobuf keeps it as
    /// an unnamed integer cast to FetchReason, so a switch over this enum can meet it only in its
    /// default branch.
    /// </summary>
    [pbr::OriginalName("FETCH_REASON_NO_SERVERS")] NoServers = 14,
  }

  /// <summary>How one geo data file fared in a refresh.</summary>
  public enum GeoFileOutcome {
    [pbr::OriginalName("GEO_FILE_OUTCOME_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("GEO_FILE_OUTCOME_UPDATED")] Updated = 1,
    [pbr::OriginalName("GEO_FILE_OUTCOME_UNCHANGED")] Unchanged = 2,
    [pbr::OriginalName("GEO_FILE_OUTCOME_UNREACHABLE")] Unreachable = 3,
    [pbr::OriginalName("GEO_FILE_OUTCOME_NOT_GEO_FILE")] NotGeoFile = 4,
    [pbr::OriginalName("GEO_FILE_OUTCOME_LACKS_CODES")] LacksCodes = 5,
    [pbr::OriginalName("GEO_FILE_OUTCOME_FAILED")] Failed = 6,
  }

  /// <summary>How a latency sample was measured.</summary>
  public enum LatencyMethod {
    [pbr::OriginalName("LATENCY_METHOD_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("LATENCY_METHOD_HTTP")] Http = 1,
    [pbr::OriginalName("LATENCY_METHOD_TCP")] Tcp = 2,
    [pbr::OriginalName("LATENCY_METHOD_TLS")] Tls = 3,
  }

  /// <summary>How traffic is captured: VPN means OS-wide VPN, PROXY a system proxy.</summary>
  public enum Mode {
    /// <summary>
    /// JSON parsing accepts either the string MODE_VPN or the number 1, while the formatter writes
    /// the OriginalName string by default.
    /// </summary>
    [pbr::OriginalName("MODE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("MODE_VPN")] Vpn = 1,
    [pbr::OriginalName("MODE_PROXY")] Proxy = 2,
  }

  /// <summary>Ready-made routing rule presets.</summary>
  public enum Preset {
    [pbr::OriginalName("PRESET_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("PRESET_ALL")] All = 1,
    /// <summary>Russian sites direct, everything else via proxy</summary>
    [pbr::OriginalName("PRESET_RUSSIA_DIRECT")] RussiaDirect = 2,
    /// <summary>Foreign sites via proxy, everything else direct</summary>
    [pbr::OriginalName("PRESET_FOREIGN_VIA_PROXY")] ForeignViaProxy = 3,
    [pbr::OriginalName("PRESET_SELECTED_VIA_PROXY")] SelectedViaProxy = 4,
  }

  /// <summary>What a routing rule does with matching traffic.</summary>
  public enum RuleTargetKind {
    [pbr::OriginalName("RULE_TARGET_KIND_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("RULE_TARGET_KIND_PROXY")] Proxy = 1,
    [pbr::OriginalName("RULE_TARGET_KIND_DIRECT")] Direct = 2,
    [pbr::OriginalName("RULE_TARGET_KIND_BLOCK")] Block = 3,
    /// <summary>
    /// The values run from 0 to 4 with no gaps, so a new kind must take 5 or above to keep the
    /// existing numbers meaning the same targets.
    /// </summary>
    [pbr::OriginalName("RULE_TARGET_KIND_SERVER")] Server = 4,
  }

  /// <summary>Connection state.</summary>
  public enum Status {
    [pbr::OriginalName("STATUS_UNSPECIFIED")] Unspecified = 0,
    /// <summary>
    /// Disconnected is 1, not 0, so a fresh message whose status was never set reads as Unspecified
    /// rather than Disconnected.
    /// </summary>
    [pbr::OriginalName("STATUS_DISCONNECTED")] Disconnected = 1,
    [pbr::OriginalName("STATUS_CONNECTING")] Connecting = 2,
    [pbr::OriginalName("STATUS_CONNECTED")] Connected = 3,
    [pbr::OriginalName("STATUS_DISCONNECTING")] Disconnecting = 4,
  }

  /// <summary>How often a subscription is refreshed.</summary>
  public enum SubscriptionUpdate {
    [pbr::OriginalName("SUBSCRIPTION_UPDATE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("SUBSCRIPTION_UPDATE_AUTO")] Auto = 1,
    /// <summary>
    /// Every12Hours is the C# form of SUBSCRIPTION_UPDATE_EVERY_12_HOURS, and JSON output uses the
    /// schema string.
    /// </summary>
    [pbr::OriginalName("SUBSCRIPTION_UPDATE_EVERY_12_HOURS")] Every12Hours = 2,
    [pbr::OriginalName("SUBSCRIPTION_UPDATE_DAILY")] Daily = 3,
    [pbr::OriginalName("SUBSCRIPTION_UPDATE_MANUAL")] Manual = 4,
  }

  /// <summary>Why connection chaining was skipped.</summary>
  public enum ChainSkip {
    [pbr::OriginalName("CHAIN_SKIP_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("CHAIN_SKIP_SAME")] Same = 1,
    [pbr::OriginalName("CHAIN_SKIP_EXIT_PROTOCOL")] ExitProtocol = 2,
    [pbr::OriginalName("CHAIN_SKIP_EXIT_NO_PROXY")] ExitNoProxy = 3,
    [pbr::OriginalName("CHAIN_SKIP_ENTRY_NO_PROXY")] EntryNoProxy = 4,
    /// <summary>
    /// Renaming a C# member here leaves binary data intact, but changing its OriginalName string
    /// breaks JSON round trips that use the schema name.
    /// </summary>
    [pbr::OriginalName("CHAIN_SKIP_ENTRY_GONE")] EntryGone = 5,
  }

  #endregion

}

#endregion Designer generated code
