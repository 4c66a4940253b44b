using Shared.Common.Entities;

namespace Shared.Util;

/// <summary>
/// Matches the batch paths that ProductionRunUtil.Includes lists under ProductionBatches.
/// </summary>
public static class ProductionBatchUtil
{
    /// <summary>What the production screens read of a production batch: its packing centre and egg production system.</summary>
    public static string[] Includes =>
    [
        nameof(ProductionBatch.PackingCenterLocation),
        nameof(ProductionBatch.EggProductionSystem),
    ];
}
