/*
 * Covers ProductionRunModel with its batch, supply and product child models, plus TerminalModel,
 * ProductModel and LocationModel. Setting a navigation on a model also writes its id to the
 * entity. Adding or removing child models changes the entity's list. The run's active and current
 * views are read again after child edits, and lane and track lists are kept as sorted comma
 * strings in the entity.
 */
using Shared.Common.Entities;
using Shared.Common.Enums;
using Shared.Common.Models;
using Shared.Common.ValueObjects;

namespace Shared.Tests.Common;

// An edit model writes through to its entity, child model collections to the entity's lists.
public class ModelTests
{
    [Fact]
    public void ProductionRunModelEditsReachTheEntity()
    {
        var run = new ProductionRunModel();
        var origin = new Location { Id = Guid.NewGuid() };
        var grader = new EggGrader { Id = Guid.NewGuid() };
        // Built with the run as its parent, but it joins the run's supplies only when added below.
        var supply = new ProductionRunSupplyModel(new ProductionRunSupply { TracksStr = "2" }, run);
        var changed = new List<string?>();
        run.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        run.Date = new DateTime(2025, 5, 1);
        run.OriginLocation = origin;
        run.EggGrader = new EggGraderModel(grader);
        run.ProductionRunSupplies.Add(supply);

        var entity = run.GetEntity();
        Assert.Equal((new DateTime(2025, 5, 1), origin, origin.Id, grader, grader.Id), (entity.Date, entity.OriginLocation, entity.OriginLocationId, entity.EggGrader, entity.EggGraderId));
        Assert.Same(supply.GetEntity(), Assert.Single(entity.ProductionRunSupplies));
        Assert.True(run.IsChanged);
        // IsChanged itself is raised through PropertyChanged.
        Assert.Contains(nameof(run.IsChanged), changed);
    }

    [Fact]
    public void RemovingOrClearingChildModelsUpdatesTheEntityList()
    {
        var entity = new ProductionRun { ProductionBatches = [new() { BatchCode = "L1" }, new() { BatchCode = "L2" }, new() { BatchCode = "L3" }] };
        var run = new ProductionRunModel(entity);

        // Removing L1 from the models removes it from the entity list, leaving L2 and L3.
        run.ProductionBatches.RemoveAt(0);
        Assert.Equal(new[] { "L2", "L3" }, entity.ProductionBatches.Select(b => b.BatchCode));
        run.ProductionBatches.Clear();
        Assert.Empty(entity.ProductionBatches);
    }

    [Fact]
    public void ActiveViewsFollowChildEdits()
    {
        var run = new ProductionRunModel(new ProductionRun
        {
            ProductionBatches = [new() { Id = Guid.NewGuid(), BatchCode = "L1" }],
            ProductionRunSupplies = [new() { TracksStr = "1", ProductionRunSupplyStatus = new() { Code = "waiting" } }],
            ProductionRunProducts = [new() { LanesStr = "1", ProductionState = new() { Code = "draft" } }],
        });
        var (batch, supply, product) = (run.ProductionBatches[0], run.ProductionRunSupplies[0], run.ProductionRunProducts[0]);
        // At first the open batch and the draft product count as active, but the waiting supply
        // does not.
        Assert.Equal((1, 0, 1), (run.ActiveProductionBatches.Count, run.ActiveProductionRunSupplies.Count, run.ActiveProductionRunProducts.Count));

        // Ending the batch, activating the supply and finishing the product turn the counts into
        // 0, 1 and 0.
        batch.EndDateTime = DateTime.Now;
        supply.ProductionRunSupplyStatus = new ProductionRunSupplyStatus { Code = "active" };
        product.ProductionState = new ProductionState { Code = "finished" };

        Assert.Equal((0, 1, 0), (run.ActiveProductionBatches.Count, run.ActiveProductionRunSupplies.Count, run.ActiveProductionRunProducts.Count));
        // With its only batch ended, the run has no current batch either.
        Assert.Empty(run.CurrentProductionBatches);
        // A supply marked as next leaves the active supplies even while its status is active.
        supply.IsNext = true;
        Assert.Empty(run.ActiveProductionRunSupplies);
    }

    [Fact]
    public void LaneAndTrackListsAreKeptSortedInTheEntityStrings()
    {
        var run = new ProductionRunModel();
        // 4, 1-2,2,x reads as 1, 2, 4: the range gives 1 and 2, the repeated 2 is dropped and x is
        // skipped. The grouped form joins runs, giving 1-2,4.
        var product = new ProductionRunProductModel(new ProductionRunProduct { LanesStr = "4, 1-2,2,x" }, run);
        var supply = new ProductionRunSupplyModel(new ProductionRunSupply { TracksStr = "3" }, run);

        Assert.Equal(("1,2,4", "1-2,4"), (product.GetEntity().LanesStr, product.LanesStrGrouped));
        product.Lanes.Add(3);
        supply.Tracks.Add(1);
        // Adding 3 fills the gap, so the grouped form becomes the single run 1-4.
        Assert.Equal(("1,2,3,4", "1-4"), (product.GetEntity().LanesStr, product.LanesStrGrouped));
        // Adding 1 to track 3 stores the tracks sorted as 1,3.
        Assert.Equal("1,3", supply.GetEntity().TracksStr);
    }

    [Fact]
    public void SupplyEggProducerSetsItsParts()
    {
        var supply = new ProductionRunSupplyModel(new ProductionRunSupply(), new ProductionRunModel());
        var (system, supplier) = (new EggProductionSystem { Id = Guid.NewGuid() }, new Supplier { Id = Guid.NewGuid() });

        // The producer is split into its type, system id, supplier id and code on the entity, and
        // the getter builds it back from them.
        supply.EggProducer = new EggProducer { Code = "3PT1234567", EggProducerTypeCode = EggProducerTypeCode.External, EggProductionSystem = system, Location = null, Supplier = supplier };

        var e = supply.GetEntity();
        Assert.Equal((EggProducerTypeCode.External, system.Id, supplier.Id, "3PT1234567"), (e.EggProducerTypeCode!.Value, e.EggProductionSystemId, e.SupplierId, e.EggProducerCode));
        Assert.Equal("3PT1234567", supply.EggProducer!.Code);
        supply.Supplier = null;
        Assert.Null(supply.EggProducer); // external without supplier
    }

    [Fact]
    public void EggProductionSystemsOfTheRunSkipSuppliesWithoutOne()
    {
        var system = new EggProductionSystem { Id = Guid.NewGuid() };
        // Three supplies, the middle one without a system; the two with the same system yield it
        // only once.
        var run = new ProductionRunModel(new ProductionRun { ProductionRunSupplies = [new() { EggProductionSystem = system }, new(), new() { EggProductionSystem = system }] });

        Assert.Equal(new[] { system }, run.GetAllEggProductionSystems());
    }

    [Fact]
    public void LaneOutputsOfTheActiveProductsOnTheCurrentBatch()
    {
        var batchId = Guid.NewGuid();
        var productId = Guid.NewGuid();
        var run = new ProductionRunModel(new ProductionRun
        {
            Date = new DateTime(2025, 5, 1),
            PackingCenterLocation = new Location { Name = "Centro", PackingCentreCode = "PT123" },
            ProductionBatches = [new() { Id = batchId, BatchCode = "L7", TradeLotCode = "T7" }],
            ProductionRunProducts =
            [
                new()
                {
                    // Lanes 5,2 in progress, linked to batch L7 through
                    // ProductionRunProductBatches.
                    Id = productId, LanesStr = "5,2", ProductionState = new() { Code = "inProgress" }, BestBeforeDate = new DateTime(2025, 5, 29),
                    Product = new Product { Name = "Ovos M", EggGrade = new EggGrade { Name = "A" }, ProductEggSizeMappings = [new() { EggSize = new() { Id = Guid.NewGuid(), Code = "M", Name = "Médio" } }] },
                    BOM = new BOM { FreshEggQuantity = 1 }, ProductPackaging = new ProductPackaging { Quantity = 6, GTIN = "5601234567892" },
                    ProductionRunProductBatches = [new() { ProductionRunProductId = productId, ProductionBatchId = batchId }],
                },
            ],
        });

        var outputs = run.GetLaneOutputs();

        // One output per lane, in ascending order.
        Assert.Equal(new[] { 2, 5 }, outputs.Select(o => o.Lane));
        var o = outputs[0];
        // The fields come from the packing centre, product, egg grade, size mapping, batch and
        // packaging.
        Assert.Equal(("PT123", "Ovos M", 6m, "A", "M", "Médio", "L7", "T7", "5601234567892"), (o.PackingCenterCode, o.ProductName, o.Quantity, o.EggGrade, o.EggSize, o.EggSizeDescription, o.LotCode, o.TradeLotCode, o.Gtin));

        run.ProductionBatches[0].EndDateTime = DateTime.Now;
        // Once the only batch has ended there is no current batch, and GetLaneOutputs throws
        // InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => run.GetLaneOutputs());
    }

    [Fact]
    public void TerminalModelWritesNavigationIdsAndPrintsAtLeastOneCopy()
    {
        // DocumentNumCopies is 0 in the entity but reads back as 1 below.
        var terminal = new TerminalModel(new Terminal { DocumentNumCopies = 0 });
        var location = new Location { Id = Guid.NewGuid() };

        terminal.Location = location;
        terminal.TerminalType = new TerminalType { Id = TerminalType.FixedId, Code = "fixed" };

        var e = terminal.GetEntity();
        Assert.Equal((location, location.Id, TerminalType.FixedId), (e.Location, e.LocationId, e.TerminalTypeId));
        // The fixed terminal type makes a location required.
        Assert.True(terminal.RequiresLocation);
        Assert.Equal(1, terminal.DocumentNumCopies);
    }

    [Fact]
    public void ProductModelAlternativeUnitsReachTheEntityAndTheUnitLists()
    {
        // kg is the base unit, cx the alternative unit and g the later base unit.
        UOM kg = new() { Name = "kg" }, box = new() { Name = "cx" }, g = new() { Name = "g" };
        var product = new ProductModel(new Product { UOM = kg });
        var productUom = new ProductUomModel(new ProductUom { UOM = box, UseInSales = true });

        product.ProductUoms.Add(productUom);
        Assert.Same(productUom.GetEntity(), Assert.Single(product.GetEntity().ProductUoms));
        // The base unit comes first. cx joins the sales list because UseInSales is set, but not
        // the purchase list.
        Assert.Equal(("kg,cx", "kg,cx", "kg"), (Names(product.AvailableUoms), Names(product.AvailableSalesUoms), Names(product.AvailablePurchaseUoms)));

        productUom.UseInPurchase = true;
        product.UOM = g;
        // Once UseInPurchase is set, cx joins the purchase list, and changing the base unit to g
        // replaces kg at the front.
        Assert.Equal(("g,cx", "g,cx"), (Names(product.AvailableUoms), Names(product.AvailablePurchaseUoms)));

        product.ProductUoms.Remove(productUom);
        Assert.Empty(product.GetEntity().ProductUoms);
        // After the removal only the base unit g is left for sales.
        Assert.Equal("g", Names(product.AvailableSalesUoms));
    }

    /// <summary>
    /// Joins unit names with commas so a list compares as one string.
    /// </summary>
    private static string Names(IEnumerable<UOM> uoms) => string.Join(",", uoms.Select(u => u.Name));

    [Fact]
    public void LocationModelChildrenAndTerminalsReachTheEntity()
    {
        var existing = new Location { Name = "Armazém 1" };
        var location = new LocationModel(new Location { Children = [existing] });
        var terminal = new TerminalModel();

        location.Children.Add(new LocationModel());
        location.Terminals.Add(terminal);

        // The existing child is wrapped, not copied, so its model returns the same Location.
        Assert.Same(existing, location.Children[0].GetEntity());
        // The entity's Children follow the models in order, with the existing child first and the
        // new one after.
        Assert.Equal(location.Children.Select(c => c.GetEntity()), location.GetEntity().Children);
        Assert.Same(terminal.GetEntity(), Assert.Single(location.GetEntity().Terminals));
    }
}
