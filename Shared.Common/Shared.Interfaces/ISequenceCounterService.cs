/*
 * Declares allocation of the next number from three counters, each returning a long.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces;

public interface ISequenceCounterService
{
    /// <summary>
    /// Lot numbers are scoped by production date; SSCC numbers by GS1 company prefix and extension
    /// digit; LPN numbers by series, destination location and date.
    /// </summary>
    Task<long> AllocateNextLotNumberAsync(DateTime productionDate);
    Task<long> AllocateNextSsccNumberAsync(string gs1CompanyPrefix, int extensionDigit);
    Task<long> AllocateNextLpnNumberAsync(Series series, Location destinationLocation, DateTime date);
}
