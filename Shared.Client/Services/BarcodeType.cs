/*
 * What a scanned code was recognised as; Unknown covers everything else.
 */
namespace Shared.Client.Services;

public enum BarcodeType
{
    Unknown,
    Product,
    HandlingUnit
}
