// Stands in for the game's HTTP server: a small Kestrel app on loopback that the game reaches through
// the http_proxy setting. The version check is told apart by its Host, the API by its path's ending;
// the API's "crypt" parameter is decrypted with the private key matching RsaManager's public key.
using System.Buffers.Text;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using GameServer;

var builder = WebApplication.CreateBuilder(args);
// Settings: GAME_SERVER_URLS / --urls (default http://127.0.0.1:5080), GAME_SERVER_VERSION / --version
// (the game's Application.version that the version check answers, default 1.0), GAME_SERVER_DATA / --data
// (the catalogue, default data.json beside the server).
builder.Configuration.AddEnvironmentVariables("GAME_SERVER_").AddCommandLine(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
var version = builder.Configuration["version"] ?? "1.0";

var rsa = RSA.Create();
rsa.ImportFromPem(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "private.pem")));
var api = new Api(Catalog.Load(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json")));

var app = builder.Build();
app.Run(async context =>
{
    var request = context.Request;
    if (request.Host.Host == "version-server.example")
    {
        await context.Response.WriteAsync(version);
        return;
    }
    // The request's name is the path's last two segments, e.g. ".../actions/player-init".
    var segments = request.Path.Value!.Split('/');
    var name = segments.Length > 2 ? segments[^2] + "/" + segments[^1] : "";
    var parameters = Decrypt(request.Query["crypt"].ToString());
    var (status, body) = parameters == null ? (400, "The request can't be decrypted") : api.Answer(name, parameters);
    context.Response.StatusCode = status;
    context.Response.ContentType = status == 200 ? "application/json" : "text/plain";
    await context.Response.WriteAsync(body);
});
app.Run();

// The crypt format is RsaManager's: base64url of 256-byte RSA-OAEP (SHA-256) blocks, joined end to end.
Dictionary<string, string>? Decrypt(string crypt)
{
    try
    {
        var blocks = Base64Url.DecodeFromChars(crypt);
        var size = rsa.KeySize / 8;
        if (blocks.Length == 0 || blocks.Length % size != 0)
            return null;
        var text = new MemoryStream();
        for (var i = 0; i < blocks.Length; i += size)
            text.Write(rsa.Decrypt(blocks[i..(i + size)], RSAEncryptionPadding.OaepSHA256));
        // Values are strings.
        return JsonNode.Parse(text.ToArray())!.AsObject().ToDictionary(p => p.Key, p => p.Value!.GetValue<string>());
    }
    catch (Exception e) when (e is FormatException or CryptographicException or System.Text.Json.JsonException or InvalidOperationException or ArgumentException)
    {
        return null;
    }
}
