/*
 * Checks members of the production models and utilities used by the production run screens: when a
 * batch must be split for a new supply, when a batch counts as having output, how the grader model
 * exposes equipment consumables, trade lot codes and the egg-size extensions on products. `Run`
 * builds one batch that is linked to one product line and one supply line, with their quantities
 * set by parameters.
 */
using Shared.Common.Entities;
using Shared.Common.Models;
using Shared.Util;

namespace Shared.Tests.Common;

public class ProductionRunScreenTests
{
    private static readonly Guid BatchId = Guid.NewGuid();
    private static readonly Guid ProductId = Guid.NewGuid();

    /// <summary>
    /// With default quantities of 0 the batch has no output from either side.
    /// </summary>
    private static ProductionRunModel Run(decimal productQuantity = 0, decimal dirtyQuantity = 0) => new(new ProductionRun
    {
        ProductionBatches = [new() { Id = BatchId, EggProductionSystemId = Guid.Parse("00000000-0000-0000-0000-000000000003"), EggProducerCode = "3PT1234567", LayDate = new DateTime(2025, 5, 1) }],
        ProductionRunProducts = [new() { Id = ProductId, ProductionRunProductBatches = [new() { ProductionRunProductId = ProductId, ProductionBatchId = BatchId, Quantity = productQuantity }] }],
        ProductionRunSupplies = [new() { ProductionRunSupplyBatches = [new() { ProductionBatchId = BatchId, DirtyQuantity = dirtyQuantity }] }],
    });

    [Fact]
    public void ASupplyOfTheSameSystemProducerAndLayDateKeepsTheBatch()
    {
        // `batch.ProductionRun` is the run model, and it is reused as the supply's parent.
        var batch = Run().ProductionBatches[0];
        ProductionRunSupplyModel Supply(Action<ProductionRunSupply> change)
        {
            // The lay date is the same day as the batch but at 08:00, and the batch is still kept,
            // so only the date part is compared. Each variant below changes exactly one field.
            var supply = new ProductionRunSupply { EggProductionSystemId = batch.EggProductionSystemId, EggProducerCode = "3PT1234567", LayDate = new DateTime(2025, 5, 1, 8, 0, 0) };
            change(supply);
            return new ProductionRunSupplyModel(supply, batch.ProductionRun);
        }

        // A matching system, producer code and lay date keep the batch; a difference in any one of
        // the three requires a new batch.
        Assert.False(batch.MustStartNewBatchFor(Supply(_ => { })));
        Assert.True(batch.MustStartNewBatchFor(Supply(s => s.EggProductionSystemId = Guid.NewGuid())));
        Assert.True(batch.MustStartNewBatchFor(Supply(s => s.EggProducerCode = "3PT7654321")));
        Assert.True(batch.MustStartNewBatchFor(Supply(s => s.LayDate = new DateTime(2025, 5, 2))));
    }

    [Fact]
    public void ABatchHasOutputOnceItsProductsOrSuppliesCountedSome()
    {
        // Each flag turns on when its own side has a positive count: a product quantity of 6, or a
        // dirty supply quantity of 2.
        Assert.False(Run().ProductionBatches[0].HasAnyProductionRunProductBatchWithOutput);
        Assert.False(Run().ProductionBatches[0].HasAnyProductionRunSupplyBatchWithOutput);
        Assert.True(Run(productQuantity: 6).ProductionBatches[0].HasAnyProductionRunProductBatchWithOutput);
        Assert.True(Run(dirtyQuantity: 2).ProductionBatches[0].HasAnyProductionRunSupplyBatchWithOutput);
    }

    [Fact]
    public void EggGraderModelListsTheEquipmentsConsumables()
    {
        var tape = new Product { Name = "Fita" };
        // The zone and consumable product are passed through; `Assert.Same` checks it is the very
        // `Product` instance.
        var eggGrader = new EggGraderModel(new EggGrader
        {
            EggGraderEquipments = [new() { EggGraderZone = 2, EggGraderEquipmentConsumables = [new() { Product = tape }] }],
        });

        var equipment = Assert.Single(eggGrader.EggGraderEquipments);
        Assert.Equal(2, equipment.EggGraderZone);
        Assert.Same(tape, Assert.Single(equipment.EggGraderEquipmentConsumables).Product);
        // A grader without equipment yields an empty list, not null.
        Assert.Empty(new EggGraderModel(new EggGrader()).EggGraderEquipments);
    }

    [Fact]
    public void TradeLotCodeIsOnePerDayAndProducerType()
    {
        // "I" when the flag is false and "E" when it is true, followed by the date as yyMMdd
        // (2025-05-01 gives 250501). The time of day is ignored.
        Assert.Equal("I250501", TradeLotUtil.GenerateTradeLotCode(new DateTime(2025, 5, 1, 14, 0, 0), false));
        Assert.Equal("E250501", TradeLotUtil.GenerateTradeLotCode(new DateTime(2025, 5, 1), true));
    }

    [Fact]
    public void EggSizesReadAsProductExtensions()
    {
        // Sizes are mapped M first, then L.
        var product = new Product { ProductEggSizeMappings = [new() { EggSize = new() { Id = Guid.NewGuid(), Code = "M", Name = "Médio" } }, new() { EggSize = new() { Id = Guid.NewGuid(), Code = "L", Name = "Grande" } }] };

        // The output lists L before M even though M was mapped first; descriptions follow in the
        // same order, joined by "/".
        Assert.Equal(("L/M", "Grande/Médio"), (product.GetEggSizeCode(), product.GetEggSizeDescription()));
        // The production run includes must reach the BOM lines and the packagings.
        Assert.Contains($"{nameof(Product.BOMs)}.{nameof(BOM.Lines)}", ProductUtil.ProductionRunIncludes);
        Assert.Contains(nameof(Product.ProductPackagings), ProductUtil.ProductionRunIncludes);
    }
}
