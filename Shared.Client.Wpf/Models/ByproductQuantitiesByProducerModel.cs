/*
 * Holds the dirty and cracked byproduct quantities for one egg producer in a production batch;
 * every property is required.
 */
using Shared.Common.Entities;
using Shared.Common.Models;

namespace Shared.Client.Wpf.Models;

public class ByproductQuantitiesByProducerModel
{
    public required ProductionBatch ProductionBatch { get; set; }
    public required EggProducer EggProducer { get; set; }
    public required decimal DirtyQuantity { get; set; }
    public required decimal CrackedQuantity { get; set; }
}
