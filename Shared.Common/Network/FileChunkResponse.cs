/*
 * Describes one piece of a chunked file transfer: the encoded chunk data, its checksum, byte
 * progress and first/last flags.
 */
namespace Shared.Common.Network;

public record FileChunkResponse
{
    public required bool IsFirst { get; set; }
    public required bool IsLast { get; set; }
    public required string FileName { get; set; }
    public required long TotalBytes { get; set; }
    public required long ProcessedBytes { get; set; }
    public required string EncodedChunk { get; set; }
    public required string Checksum { get; set; }
}
