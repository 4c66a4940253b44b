// Stand-in for the API server (a host that is not here): an ASP.NET Core SignalR hub at /hubs/api over an in-memory
// store loaded from a JSON seed file, with only the IApiHub methods that the print server's jobs call.
using Shared.Common.Entities;
using System.Net;
using System.Text.Json;

namespace ApiServer;

/// <summary>What the stand-in serves, as read from the seed file (System.Text.Json defaults: property names as in the entities).</summary>
public class ApiStore
{
    public List<Terminal> Terminals { get; set; } = [];
    public List<Document> Documents { get; set; } = [];
    public List<ReportFile> ReportFiles { get; set; } = [];

    public static ApiStore Load(string path) =>
        JsonSerializer.Deserialize<ApiStore>(File.ReadAllText(path)) ?? throw new InvalidDataException($"Ficheiro de dados vazio: {path}");
}

/// <summary>The file of the application's update that the server hands out.</summary>
public record ApplicationUpdate(string? FilePath);

public static class ApiServerApp
{
    public const string HubPath = "/hubs/api";
    public const string DefaultUrl = "http://127.0.0.1:5080";

    public static string DefaultSeedPath => Path.Combine(AppContext.BaseDirectory, "seed.json");

    /// <summary>The API server over the seed at <paramref name="seedPath"/>, listening at <paramref name="url"/> (127.0.0.1 only; port 0 takes a free one, see <c>app.Urls</c> once started).</summary>
    /// <param name="updateFilePath">The application update that <c>Release_DownloadApplicationUpdate</c> serves; none when null.</param>
    public static WebApplication Create(string seedPath, string url, string? updateFilePath = null)
    {
        var uri = new Uri(url);
        if (!IPAddress.TryParse(uri.Host, out var address) || !address.Equals(IPAddress.Loopback))
            throw new ArgumentException($"O servidor API só escuta em 127.0.0.1: {url}", nameof(url));

        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.WebHost.UseUrls(url);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        builder.Services.AddSingleton(ApiStore.Load(seedPath));
        builder.Services.AddSingleton<TerminalConnections>();
        builder.Services.AddSingleton(new ApplicationUpdate(updateFilePath));
        builder.Services.AddSignalR(options => options.EnableDetailedErrors = true);

        var app = builder.Build();
        app.MapHub<ApiHub>(HubPath);
        return app;
    }
}

public static class Program
{
    public static async Task Main(string[] args)
    {
        string seedPath = ApiServerApp.DefaultSeedPath, url = ApiServerApp.DefaultUrl;
        string? updateFilePath = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--seed": seedPath = args[i + 1]; break;
                case "--urls": url = args[i + 1]; break;
                case "--update": updateFilePath = args[i + 1]; break;
                default: throw new ArgumentException($"Opção desconhecida: {args[i]}");
            }
        }

        var app = ApiServerApp.Create(seedPath, url, updateFilePath);
        await app.StartAsync();
        app.Logger.LogInformation("Servidor API (stand-in) em {Urls}{HubPath}, dados de {Seed}", string.Join(", ", app.Urls), ApiServerApp.HubPath, Path.GetFullPath(seedPath));
        await app.WaitForShutdownAsync();
    }
}
