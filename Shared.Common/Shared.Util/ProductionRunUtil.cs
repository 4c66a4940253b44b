/*
 * Names navigation paths as dotted property-name strings built with nameof, covering a production
 * run's egg grader, locations, status, batches, supplies and products. Each deeper path is listed
 * after its ancestors; for example EggGrader comes first, then EggGrader.EggGraderEquipments, then
 * its consumables, then their Product, so every prefix of a path also appears as its own entry.
 * The product paths spread ProductUtil.ProductionRunIncludes, prefixing each entry with
 * ProductionRunProducts.Product, so an include added there also extends this list. The property is
 * expression-bodied, so it builds a new array on each read.
 */
using Shared.Common.Entities;

namespace Shared.Util;

/// <summary>
/// Some blocks are written out by hand rather than derived, and a change to their source list does
/// not reach them. The egg grader block repeats the entries of EggGraderUtil.EditIncludes under an
/// EggGrader prefix. The production batch block repeats ProductionBatchUtil.Includes. The BOM and
/// packaging chains under ProductionRunProducts mirror the BOMs and ProductPackagings chains in
/// ProductUtil, but they hang off the product run's own BOM, ProductPackaging and
/// NextProductPackaging rather than the product's.
/// </summary>
public static class ProductionRunUtil
{
    /// <summary>What the production screens read of a production run: its egg grader, locations, batches, supplies and products, each loaded as the production product search loads it (ProductUtil.ProductionRunIncludes).</summary>
    public static string[] Includes =>
    [
        nameof(ProductionRun.EggGrader),
        $"{nameof(ProductionRun.EggGrader)}.{nameof(EggGrader.LaneGroups)}",
        $"{nameof(ProductionRun.EggGrader)}.{nameof(EggGrader.PackingCenterLocation)}",
        $"{nameof(ProductionRun.EggGrader)}.{nameof(EggGrader.VirtualLocation)}",
        $"{nameof(ProductionRun.EggGrader)}.{nameof(EggGrader.LayingHouses)}",
        $"{nameof(ProductionRun.EggGrader)}.{nameof(EggGrader.EggGraderEquipments)}",
        $"{nameof(ProductionRun.EggGrader)}.{nameof(EggGrader.EggGraderEquipments)}.{nameof(EggGraderEquipment.EggGraderEquipmentConsumables)}",
        $"{nameof(ProductionRun.EggGrader)}.{nameof(EggGrader.EggGraderEquipments)}.{nameof(EggGraderEquipment.EggGraderEquipmentConsumables)}.{nameof(EggGraderEquipmentConsumable.Product)}",
        nameof(ProductionRun.PackingCenterLocation),
        nameof(ProductionRun.OriginLocation),
        nameof(ProductionRun.DestinationLocation),
        nameof(ProductionRun.ProductionRunStatus),
        nameof(ProductionRun.ProductionBatches),
        $"{nameof(ProductionRun.ProductionBatches)}.{nameof(ProductionBatch.PackingCenterLocation)}",
        $"{nameof(ProductionRun.ProductionBatches)}.{nameof(ProductionBatch.EggProductionSystem)}",
        nameof(ProductionRun.ProductionRunSupplies),
        $"{nameof(ProductionRun.ProductionRunSupplies)}.{nameof(ProductionRunSupply.EggProductionSystem)}",
        $"{nameof(ProductionRun.ProductionRunSupplies)}.{nameof(ProductionRunSupply.Pavillion)}",
        $"{nameof(ProductionRun.ProductionRunSupplies)}.{nameof(ProductionRunSupply.Supplier)}",
        $"{nameof(ProductionRun.ProductionRunSupplies)}.{nameof(ProductionRunSupply.ProductionRunSupplyStatus)}",
        $"{nameof(ProductionRun.ProductionRunSupplies)}.{nameof(ProductionRunSupply.ProductionRunSupplyBatches)}",
        nameof(ProductionRun.ProductionRunProducts),
        $"{nameof(ProductionRun.ProductionRunProducts)}.{nameof(ProductionRunProduct.ProductionState)}",
        $"{nameof(ProductionRun.ProductionRunProducts)}.{nameof(ProductionRunProduct.ProductionOrderDocument)}",
        $"{nameof(ProductionRun.ProductionRunProducts)}.{nameof(ProductionRunProduct.ProductionRunProductBatches)}",
        $"{nameof(ProductionRun.ProductionRunProducts)}.{nameof(ProductionRunProduct.Product)}",
        .. ProductUtil.ProductionRunIncludes.Select(i => $"{nameof(ProductionRun.ProductionRunProducts)}.{nameof(ProductionRunProduct.Product)}.{i}"),
        $"{nameof(ProductionRun.ProductionRunProducts)}.{nameof(ProductionRunProduct.BOM)}",
        $"{nameof(ProductionRun.ProductionRunProducts)}.{nameof(ProductionRunProduct.BOM)}.{nameof(BOM.Lines)}",
        $"{nameof(ProductionRun.ProductionRunProducts)}.{nameof(ProductionRunProduct.BOM)}.{nameof(BOM.Lines)}.{nameof(BOMLine.Product)}",
        $"{nameof(ProductionRun.ProductionRunProducts)}.{nameof(ProductionRunProduct.BOM)}.{nameof(BOM.Lines)}.{nameof(BOMLine.Product)}.{nameof(Product.ProductType)}",
        $"{nameof(ProductionRun.ProductionRunProducts)}.{nameof(ProductionRunProduct.ProductPackaging)}",
        $"{nameof(ProductionRun.ProductionRunProducts)}.{nameof(ProductionRunProduct.ProductPackaging)}.{nameof(ProductPackaging.UOM)}",
        $"{nameof(ProductionRun.ProductionRunProducts)}.{nameof(ProductionRunProduct.ProductPackaging)}.{nameof(ProductPackaging.ProductPackagingLines)}",
        $"{nameof(ProductionRun.ProductionRunProducts)}.{nameof(ProductionRunProduct.ProductPackaging)}.{nameof(ProductPackaging.ProductPackagingLines)}.{nameof(ProductPackagingLine.Product)}",
        $"{nameof(ProductionRun.ProductionRunProducts)}.{nameof(ProductionRunProduct.ProductPackaging)}.{nameof(ProductPackaging.ProductPackagingLines)}.{nameof(ProductPackagingLine.Product)}.{nameof(Product.ProductType)}",
        $"{nameof(ProductionRun.ProductionRunProducts)}.{nameof(ProductionRunProduct.NextProductPackaging)}",
        $"{nameof(ProductionRun.ProductionRunProducts)}.{nameof(ProductionRunProduct.NextProductPackaging)}.{nameof(ProductPackaging.ProductPackagingLines)}",
        $"{nameof(ProductionRun.ProductionRunProducts)}.{nameof(ProductionRunProduct.NextProductPackaging)}.{nameof(ProductPackaging.ProductPackagingLines)}.{nameof(ProductPackagingLine.Product)}",
        $"{nameof(ProductionRun.ProductionRunProducts)}.{nameof(ProductionRunProduct.NextProductPackaging)}.{nameof(ProductPackaging.ProductPackagingLines)}.{nameof(ProductPackagingLine.Product)}.{nameof(Product.ProductType)}",
    ];
}
