// Stand-in for the ShrimpNG core service. The real core is a Windows service that runs the VPN
// engines; this plain gRPC server implements the same Core service with its state in memory, so
// that the app and its tests can run against it. It never opens a VPN: "connected" is a state it
// reports. Start: dotnet run --project stubs/ShrimpCore -- --urls http://127.0.0.1:PORT
using Microsoft.AspNetCore.Server.Kestrel.Core;

namespace ShrimpCore;

public static class ShrimpCoreHost
{
    public static async Task Main(string[] args) => await Build(args).RunAsync();

    /// <summary>The server, not yet started; --urls (or ASPNETCORE_URLS) says where it listens.</summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        // gRPC without TLS needs HTTP/2 by prior knowledge.
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.ConfigureEndpointDefaults(e => e.Protocols = HttpProtocols.Http2));
        builder.Services.AddGrpc();
        builder.Services.AddSingleton<CoreService>();
        var app = builder.Build();
        app.MapGrpcService<CoreService>();
        return app;
    }
}
