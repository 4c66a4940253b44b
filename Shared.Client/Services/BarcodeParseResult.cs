/*
 * Holds what one scanned code was found to be; it starts as Unknown with nothing set.
 */
using Shared.Common.Entities;

namespace Shared.Client.Services;

public class BarcodeParseResult
{
    public BarcodeType BarcodeType { get; set; } = BarcodeType.Unknown;
    public Gs1Data? Gs1Data { get; set; }
    public Product? Product { get; set; }
    public HandlingUnit? HandlingUnit { get; set; }
}
