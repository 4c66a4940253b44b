/*
 * Reads the update from the hub as a stream of base64 chunks. Each chunk is written to a temp
 * file, and the same bytes are fed to a SHA-256 hash that is compared with the checksum carried by
 * the last chunk. A failure, a cancellation or a checksum mismatch deletes the partial file before
 * the exception propagates.
 */
using Shared.Client.Interfaces;
using Shared.Common.Network;
using System.Security.Cryptography;

namespace Shared.Client.Services;

/// <summary>The application's releases on the API server.</summary>
public class ApiReleaseService
{
    private readonly IApiClient _apiClient;

    public ApiReleaseService(IApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    /// <summary>
    /// Downloads the application update, chunk by chunk, to a file in the temp folder and checks its checksum.
    /// </summary>
    /// <returns>The file's path; null when the server sent no file.</returns>
    public async Task<string?> DownloadApplicationUpdate(IProgress<int> progress, CancellationToken token)
    {
        string? filePath = null;
        FileStream? file = null;
        using var hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
        string? checksum = null;

        try
        {
            await foreach (var chunk in _apiClient.StreamAsync<FileChunkResponse>("Release_DownloadApplicationUpdate", token))
            {
                if (chunk.IsFirst)
                {
                    // Only the file-name part of the server's name is kept, so the file lands
                    // directly in the temp folder, and File.Create overwrites any file already
                    // there.
                    filePath = Path.Combine(Path.GetTempPath(), Path.GetFileName(chunk.FileName));
                    file = File.Create(filePath);
                }

                var bytes = Convert.FromBase64String(chunk.EncodedChunk);
                await file!.WriteAsync(bytes, token);
                hash.AppendData(bytes);
                // Reports the percent of bytes processed, e.g. 512 of 2048 gives 25; a zero total
                // reports 100.
                progress.Report(chunk.TotalBytes > 0 ? (int)(chunk.ProcessedBytes * 100 / chunk.TotalBytes) : 100);

                // The checksum comes with the last chunk, and reading stops there.
                if (chunk.IsLast)
                {
                    checksum = chunk.Checksum;
                    break;
                }
            }

            // An empty stream creates no file and returns null.
            if (file == null)
                return null;

            // Closed here so the file is flushed and released before its path is returned.
            await file.DisposeAsync();

            // Convert.ToHexString gives upper-case hex, so case is ignored. A stream that never
            // sent a last chunk leaves the checksum null and fails here.
            if (!string.Equals(Convert.ToHexString(hash.GetHashAndReset()), checksum, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException("O ficheiro da atualização descarregado está corrompido (checksum inválido).");

            return filePath;
        }
        catch
        {
            // This cleanup also runs for cancellation and for the checksum exception; the original
            // exception is then rethrown.
            if (file != null)
                await file.DisposeAsync();
            if (filePath != null)
                File.Delete(filePath);
            throw;
        }
    }
}
