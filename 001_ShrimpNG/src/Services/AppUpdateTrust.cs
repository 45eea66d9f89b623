/*
 * Holds the update server origin and the base64-encoded public key that UpdateClient uses for
 * verification.
 */
namespace ShrimpNG.Services;

internal static class AppUpdateTrust
{
    internal static Uri Origin { get; } = new("https://updates.example/");

    internal static byte[] PublicKey { get; } = Convert.FromBase64String(
        "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAERMcSXCo+gG8zi1CYNB8mTFCsPb0lCU4LiMatv8pRDmtMhJwMqV54Z8kNn2y9yxWHn5b7nopunl4ynWllDBm4cg==");
}
