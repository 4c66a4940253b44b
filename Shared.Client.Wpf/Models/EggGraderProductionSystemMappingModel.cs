/*
 * Init-only record pairing an egg production system's id and name with an egg grader string id.
 */
namespace Shared.Client.Wpf.Models;

public record EggGraderProductionSystemMappingModel
{
    public required Guid EggProductionSystemId { get; init; }
    public required string EggProductionSystemName { get; init; }
    public required string EggGraderStringId { get; init; }
}
