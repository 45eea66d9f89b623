using Google.Protobuf.WellKnownTypes;
using Google.Protobuf;
using ShrimpNG.Core.V1;

namespace ShrimpNG.Services;

// Human-readable reason for a FetchFailure: the core does not know the locale,
// so the panel composes the classified data into text itself. Without a
// failure the core's own text is used.
public static class FetchText {
    /// <summary>
    /// HttpStatus is matched only with a positive status; an HttpStatus failure with status 0 falls through to
    /// the core's text, as do reasons not listed here.
    /// </summary>
    public static string Reason(FetchFailure? failure, string coreText) => failure switch {
        null => coreText,
        { Reason: FetchReason.Offline } => Texts.T("нет подключения к интернету", "no internet connection"),
        { Reason: FetchReason.HostNotFound } => Texts.T("сервер подписки не найден — проверьте адрес и подключение к интернету", "the subscription server was not found — check the address and the internet connection"),
        { Reason: FetchReason.Refused } => Texts.T("сервер подписки отклонил подключение", "the subscription server refused the connection"),
        { Reason: FetchReason.Unreachable } => Texts.T("сервер подписки недоступен", "the subscription server is unreachable"),
        { Reason: FetchReason.Timeout } => Texts.T("сервер подписки не ответил вовремя", "the subscription server did not respond in time"),
        { Reason: FetchReason.ConnectionLost } => Texts.T("соединение с сервером подписки оборвалось", "the connection to the subscription server was interrupted"),
        { Reason: FetchReason.Tls } => Texts.T("не удалось установить защищённое соединение с сервером подписки", "couldn't set up a secure connection to the subscription server"),
        { Reason: FetchReason.Certificate } => Texts.T("сертификат сервера подписки не прошёл проверку", "the subscription server's certificate failed verification"),
        { Reason: FetchReason.HttpStatus } when failure.HttpStatus > 0 => Http(failure.HttpStatus),
        { Reason: FetchReason.Empty } => Texts.T("сервер подписки прислал пустой ответ", "the subscription server sent an empty response"),
        { Reason: FetchReason.TooLarge } => Texts.T("подписка слишком большая", "the subscription is too large"),
        { Reason: FetchReason.InsecureUrl } => Texts.T("небезопасный адрес http:// — нужен https://", "an unsafe http:// address — https:// is needed"),
        { Reason: FetchReason.InvalidUrl } => Texts.T("неверный адрес подписки", "an invalid subscription address"),
        { Reason: FetchReason.NoServers } => Texts.NoUsableServers,
        _ => coreText
    };

    /// <summary>
    /// Specific codes are checked before the 5xx range; any other code, including 1xx to 3xx, gets
    /// the generic text with its number.
    /// </summary>
    private static string Http(int code) => code switch {
        404 or 410 => Texts.T($"на сервере нет такой подписки, ошибка {code}", $"the server has no such subscription, error {code}"),
        401 or 403 => Texts.T($"сервер подписки отказал в доступе, ошибка {code}", $"the subscription server denied access, error {code}"),
        429 => Texts.T($"слишком много запросов к серверу подписки, ошибка {code}", $"too many requests to the subscription server, error {code}"),
        >= 500 and <= 599 => Texts.T($"сбой на сервере подписки, ошибка {code}", $"the subscription server failed, error {code}"),
        _ => Texts.T($"сервер подписки ответил ошибкой {code}", $"the subscription server responded with error {code}")
    };

    // The failure travels in the gRPC status details (trailer
    // grpc-status-details-bin: a Status with a typed FetchFailure packed as
    // Any). Null if the failure did not arrive: an old core, or the status
    // details were not parsed as expected - then the daemon's own text is used.
    public static FetchFailure? FailureOf(Grpc.Core.RpcException e) {
        // Null when the core sent no status details, which also covers failures that are not fetch
        // errors.
        var bytes = e.Trailers.GetValueBytes("grpc-status-details-bin");
        if (bytes is null) {
            return null;
        }

        try {
            var input = new CodedInputStream(bytes);
            uint tag;
            // ReadTag returns 0 at the end of input, which ends the loop.
            while ((tag = input.ReadTag()) != 0) {
                if (WireFormat.GetTagFieldNumber(tag) == 3 // Status.details
                    && WireFormat.GetTagWireType(tag) == WireFormat.WireType.LengthDelimited) {
                    // Only the first detail that unpacks as FetchFailure is returned; details of
                    // other types are skipped and the scan continues.
                    var detail = Any.Parser.ParseFrom(input.ReadBytes());
                    if (detail.TryUnpack<FetchFailure>(out var failure)) {
                        return failure;
                    }
                } else {
                    // Fields other than details, such as code and message, are skipped without
                    // being read.
                    input.SkipLastField();
                }
            }
        }
        catch (InvalidProtocolBufferException) {
            // Damaged status details - treat as no failure attached.
        }

        return null;
    }
}
