/*
 * Reports how many records a bulk save created and how many it updated.
 */
namespace Shared.Interfaces
{
    public sealed record SaveManyResult(int CreatedCount, int UpdatedCount);
}
