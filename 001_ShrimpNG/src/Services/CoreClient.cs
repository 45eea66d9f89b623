using Grpc.Net.Client;

namespace ShrimpNG.Services;

/// <summary>
/// The one channel to the ShrimpNG core, the local service that runs the engines. It listens on
/// the loopback address; SHRIMPNG_CORE (an http://host:port URL) points the app at another one,
/// such as the stand-in core.
/// </summary>
public static class CoreClient
{
    private const string LoopbackAddress = "http://127.0.0.1:50051";

    public static ShrimpNG.Core.V1.Core.CoreClient Api { get; } = new(GrpcChannel.ForAddress(
        Environment.GetEnvironmentVariable("SHRIMPNG_CORE") is { Length: > 0 } address ? address : LoopbackAddress));
}
