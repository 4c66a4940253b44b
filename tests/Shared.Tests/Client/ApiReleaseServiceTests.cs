using ApiServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Logging.Abstractions;
using Shared.Client.ApiClients;
using Shared.Client.Interfaces;
using Shared.Client.Services;
using Shared.Common.Network;
using Shared.Interfaces;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Shared.Tests.Client;

public class ApiReleaseServiceTests
{
    [Fact]
    public async Task DownloadApplicationUpdate_ThroughTheApiServer_WritesTheFileAndReportsProgress()
    {
        var content = RandomNumberGenerator.GetBytes(200_000);
        var updateFile = Path.Combine(Directory.CreateTempSubdirectory("update-").FullName, $"update-{Guid.NewGuid():N}.zip");
        await File.WriteAllBytesAsync(updateFile, content);
        // Port 0 lets the server take a free port, whose real address apiServer.Urls.Single() then
        // gives.
        await using var apiServer = ApiServerApp.Create(ApiServerApp.DefaultSeedPath, "http://127.0.0.1:0", updateFile);
        await apiServer.StartAsync();
        await using var apiClient = new SignalRApiClient(new Uri(apiServer.Urls.Single() + ApiServerApp.HubPath), Guid.NewGuid(), NullLogger<SignalRApiClient>.Instance);
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        await apiClient.ConnectAsync(TimeSpan.FromSeconds(1), timeout.Token);
        var progress = new ProgressRecorder();

        var path = await new ApiReleaseService(apiClient).DownloadApplicationUpdate(progress, timeout.Token);

        try
        {
            Assert.Equal(Path.Combine(Path.GetTempPath(), Path.GetFileName(updateFile)), path);
            Assert.Equal(content, await File.ReadAllBytesAsync(path!));
            // The server reads 64 KiB at a time, so 200,000 bytes come as four chunks (65,536 × 3
            // + 3,392).
            Assert.True(progress.Values.Count > 1);
            Assert.Equal(100, progress.Values.Last());
        }
        finally
        {
            // Runs even when an assertion fails, removing the download and the server's temporary
            // folder.
            File.Delete(path!);
            Directory.Delete(Path.GetDirectoryName(updateFile)!, true);
        }
    }

    [Fact]
    public async Task DownloadApplicationUpdate_ThrowsAndDeletesTheFile_WhenTheChecksumDiffers()
    {
        var content = RandomNumberGenerator.GetBytes(10_000);
        var fileName = $"update-{Guid.NewGuid():N}.zip";
        // The checksum is the SHA-256 of the bytes 1, 2, 3 rather than of the content, so the
        // service's check must fail.
        var apiClient = new StreamingApiClient(Chunks(content, fileName, Convert.ToHexString(SHA256.HashData([1, 2, 3]))));

        await Assert.ThrowsAsync<InvalidOperationException>(() =>
            new ApiReleaseService(apiClient).DownloadApplicationUpdate(new ProgressRecorder(), CancellationToken.None));

        Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), fileName)));
    }

    private static List<FileChunkResponse> Chunks(byte[] content, string fileName, string checksum)
    {
        // 10,000 bytes in 4,096-byte parts give three chunks of 4,096, 4,096 and 1,808 bytes.
        var parts = content.Chunk(4096).ToList();
        long processed = 0;
        // Select runs once per part, in order, as the list is built, so the captured total grows
        // to 4,096, 8,192 and then 10,000.
        return [.. parts.Select((part, i) => new FileChunkResponse
        {
            IsFirst = i == 0,
            IsLast = i == parts.Count - 1,
            FileName = fileName,
            TotalBytes = content.Length,
            ProcessedBytes = processed += part.Length,
            EncodedChunk = Convert.ToBase64String(part),
            Checksum = checksum
        })];
    }

    private class ProgressRecorder : IProgress<int>
    {
        public List<int> Values { get; } = [];

        public void Report(int value) => Values.Add(value);
    }

    private class StreamingApiClient(List<FileChunkResponse> chunks) : IApiClient
    {
        public bool IsConnected => true;

        public IApiHub Hub => throw new NotImplementedException();

        public async IAsyncEnumerable<T> StreamAsync<T>(string methodName, [EnumeratorCancellation] CancellationToken cancellationToken, params object?[] args)
        {
            // Fails the test if the service streams any hub method other than the update download.
            Assert.Equal("Release_DownloadApplicationUpdate", methodName);
            foreach (var chunk in chunks)
            {
                await Task.Yield();
                yield return (T)(object)chunk;
            }
        }
    }
}
