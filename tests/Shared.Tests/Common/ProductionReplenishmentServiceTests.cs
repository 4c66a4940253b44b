/*
 * Checks how the replenishment service combines a production run's material needs with stock at
 * the run's origin location. Every test builds the same run: a grader whose lane groups map tracks
 * to lanes, one supply on track 1, two active products and one finished product. `Service()` wires
 * fakes for the inventory, product and product type services, and these fakes record the filters
 * they receive so the tests can assert on the queries. Results are reduced by `ByName` to one
 * tuple per product name. xUnit creates a new class instance for each test, so the stock, raw-egg
 * lists and recorded queries start fresh every time.
 */
using Shared.Common.Entities;
using Shared.Common.Enums;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.Services;
using Shared.Interfaces;

namespace Shared.Tests.Common;

// A production run's replenishments.
public class ProductionReplenishmentServiceTests
{
    /// <summary>
    /// Shared product types with random Ids, so only the instances themselves (and their codes) tie
    /// products to types. The product type fake returns exactly these two types.
    /// </summary>
    private static readonly ProductType RawEgg = new() { Id = Guid.NewGuid(), Code = "rawegg" };
    private static readonly ProductType PackingMaterial = new() { Id = Guid.NewGuid(), Code = "packingmaterial" };
    /// <summary>
    /// Each product gets a new Id. Results are keyed by `Name`, so names must stay unique within
    /// one run.
    /// </summary>
    private static Product P(string name, ProductType type) => new() { Id = Guid.NewGuid(), Name = name, ProductType = type };

    /// <summary>
    /// `_originId` must come back as the inventory filter's location, and `_systemId` (the supply's
    /// production system) must come back in the raw-egg product filter.
    /// </summary>
    private readonly Guid _originId = Guid.NewGuid(), _systemId = Guid.NewGuid(), _productId = Guid.NewGuid(), _otherProductId = Guid.NewGuid();
    /// <summary>
    /// `_eggs` is the only raw-egg product the product query returns; the rest are packing
    /// materials. `_film` is stocked but used by no product.
    /// </summary>
    private readonly Product _eggs = P("Ovos A", RawEgg), _box = P("Caixa", PackingMaterial), _label = P("Rótulo", PackingMaterial),
        _tray = P("Tabuleiro", PackingMaterial), _film = P("Filme", PackingMaterial), _band = P("Cinta", PackingMaterial);
    /// <summary>
    /// Returned as-is by the inventory fake, so a test can append levels before calling the
    /// service.
    /// </summary>
    private readonly List<StockLevel> _stock;
    /// <summary>
    /// Returned by the product fake for the raw-egg lookup. Adding a second entry makes the raw-egg
    /// product ambiguous.
    /// </summary>
    private readonly List<Product> _rawEggProducts;
    /// <summary>
    /// One entry per product query. An empty list proves the service never asked for raw eggs.
    /// </summary>
    private readonly List<(ProductFilter? Filter, string[]? Includes)> _productQueries = [];
    private InventoryFilter? _inventoryFilter;

    public ProductionReplenishmentServiceTests()
    {
        // Eggs have two levels (100 + 50 = 150, 2 lines). The box has 7 plus a zero level that the
        // expectations leave out. The film has 5 and is needed by nothing.
        _rawEggProducts = [_eggs];
        _stock =
        [
            new() { Product = _eggs, Available = 100 }, new() { Product = _eggs, Available = 50 },
            new() { Product = _box, Available = 7 }, new() { Product = _box, Available = 0 },
            new() { Product = _film, Available = 5 },
        ];
    }

    /// <summary>
    /// New fakes are built on every call, but their lambdas write into this instance's fields, so
    /// captures accumulate within a test.
    /// </summary>
    private ProductionReplenishmentService Service() => new(
        Fake<IInventoryService>.With(("GetStockLevelsAsync", a => { _inventoryFilter = (InventoryFilter?)a[0]; return Task.FromResult(_stock); })),
        Fake<IProductService>.With(("GetAllAsync", a =>
        {
            // `a[0]` and `a[1]` are the filter and includes arguments passed to `GetAllAsync`.
            _productQueries.Add(((ProductFilter?)a[0], (string[]?)a[1]));
            return Task.FromResult(_rawEggProducts);
        })),
        Fake<IProductTypeService>.With(("GetAllAsync", _ => Task.FromResult(new List<ProductType> { PackingMaterial, RawEgg }))));

    // Grader: tracks 1-2 feed lanes 1-2, track 3 feeds lane 3. Eggs on track 1; product on lane 1 (box, label, next: tray), other product on lane 3 (band).
    private ProductionRunModel Run(InfeedTypeCode infeed = InfeedTypeCode.Loader) => new(new ProductionRun
    {
        OriginLocation = new Location { Id = _originId },
        EggGrader = new EggGrader { LaneGroups = [new() { Tracks = [1, 2], Lanes = [1, 2] }, new() { Tracks = [3], Lanes = [3] }] },
        ProductionRunSupplies = [new() { Id = Guid.NewGuid(), TracksStr = "1", InfeedTypeCode = infeed, EggProductionSystemId = _systemId }],
        ProductionRunProducts =
        [
            new()
            {
                // Planned 10 on lane 1 (fed by track 1, which has the supply). Box: BOM 2 × 10 =
                // 20 plus packaging 1 × 10 = 10, giving 30. Label: 1 × 10 = 10. Tray from the next
                // packaging: 3 × 10 = 30.
                Id = _productId, LanesStr = "1", PlannedQuantity = 10, ProductionState = new() { Code = "inProgress" }, Product = P("Ovos M", RawEgg),
                BOM = new BOM { Lines = [new() { Product = _box, ProductQuantity = 2 }, new() { Product = _eggs, ProductQuantity = 6 }] },
                ProductPackaging = new ProductPackaging { ProductPackagingLines = [new() { Product = _label, Quantity = 1 }, new() { Product = _box, Quantity = 1 }] },
                NextProductPackaging = new ProductPackaging { ProductPackagingLines = [new() { Product = _tray, Quantity = 3 }] },
            },
            new()
            {
                Id = _otherProductId, LanesStr = "3", PlannedQuantity = 4, ProductionState = new() { Code = "inProgress" }, Product = P("Ovos L", RawEgg),
                BOM = new BOM { Lines = [] }, ProductPackaging = new ProductPackaging { ProductPackagingLines = [new() { Product = _band, Quantity = 2 }] },
            },
            new() // not active: ignored
            {
                LanesStr = "2", PlannedQuantity = 99, ProductionState = new() { Code = "finished" }, Product = P("Ovos S", RawEgg),
                BOM = new BOM { Lines = [new() { Product = _box, ProductQuantity = 1 }] }, ProductPackaging = new ProductPackaging(),
            },
        ],
    });

    /// <summary>
    /// Reduces each row to (required, quantity, stock, stock line count). `ToDictionary` throws on
    /// a repeated name, so each product must appear in exactly one row.
    /// </summary>
    private static Dictionary<string, (bool IsRequired, decimal Quantity, decimal Stock, int Lines)> ByName(List<ProductionReplenishmentModel> list) =>
        list.ToDictionary(r => r.Name, r => (r.IsRequired, r.Quantity, r.Stock, r.Lines.Count));

    [Fact]
    public async Task SumsNeedsAndStockOfTheRunsActiveProducts()
    {
        // No product Id is given, so all products in the "inProgress" state count and the
        // "finished" one on lane 2 is ignored.
        var result = ByName(await Service().CalculateReplenishmentsAsync(Run()));

        Assert.Equal(new Dictionary<string, (bool, decimal, decimal, int)>
        {
            // Eggs are expected required with quantity 0, stock 150 over 2 levels. The band comes
            // from the second product: 2 × planned 4 = 8.
            ["Ovos A"] = (true, 0, 150, 2),
            ["Caixa"] = (true, 30, 7, 1),    // BOM 2 x 10 + packaging 1 x 10; the empty stock level is left out
            ["Rótulo"] = (true, 10, 0, 0),
            ["Tabuleiro"] = (true, 30, 0, 0), // next packaging
            ["Cinta"] = (true, 8, 0, 0),
            ["Filme"] = (false, 0, 5, 1),     // in stock, not needed
        }, result);
        // Stock is read at the run's origin location.
        Assert.Equal(_originId, _inventoryFilter!.LocationId);
        // Exactly one product query: raw-egg type, grade A, the supply's production system, with
        // `ProductType` included.
        var (filter, includes) = Assert.Single(_productQueries);
        Assert.Equal(new[] { RawEgg.Id!.Value }, filter!.ProductTypeIds!);
        Assert.Equal(EggGrade.AId, filter.EggGradeId);
        Assert.Equal(new[] { _systemId }, filter.EggProductionSystemIds!);
        Assert.Equal(new[] { "ProductType" }, includes!);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task ForOneProductOnlyItsLanesTracksAndPackagings(bool includeNextPackaging)
    {
        // Limited to the lane-1 product, so the band from the lane-3 product is absent. The tray
        // appears only when the next packaging is included.
        var result = ByName(await Service().CalculateReplenishmentsAsync(Run(), _productId, includeNextPackaging));

        var expected = new Dictionary<string, (bool, decimal, decimal, int)>
        {
            ["Ovos A"] = (true, 0, 150, 2),
            ["Caixa"] = (true, 30, 7, 1),
            ["Rótulo"] = (true, 10, 0, 0),
        };
        // The tray comes only from `NextProductPackaging`: 3 × planned 10 = 30.
        if (includeNextPackaging) expected["Tabuleiro"] = (true, 30, 0, 0);
        Assert.Equal(expected, result);
    }

    [Fact]
    public async Task ProductOnLanesWithoutSupplyGetsNoEggs()
    {
        // Lane 3 is fed by track 3, and the only supply is on track 1, so no eggs are listed and
        // the product service is never queried.
        var result = await Service().CalculateReplenishmentsAsync(Run(), _otherProductId);

        Assert.Equal(new[] { "Cinta" }, result.Select(r => r.Name));
        Assert.Empty(_productQueries);
    }

    [Theory]
    [InlineData("accumulator")]
    [InlineData("twoProducts")]
    public async Task EggsAreNotRequiredForAccumulatorOrWithoutASingleRawEggProduct(string @case)
    {
        // Two raw-egg products for the same filter leave no single product to require.
        if (@case == "twoProducts") _rawEggProducts.Add(P("Ovos A bis", RawEgg));

        // With an Accumulator infeed the eggs are not required either.
        var result = ByName(await Service().CalculateReplenishmentsAsync(Run(@case == "accumulator" ? InfeedTypeCode.Accumulator : InfeedTypeCode.Loader)));

        // Eggs still appear with their stock (150 over 2 levels) but with quantity 0 and not
        // required.
        Assert.Equal((false, 0m, 150m, 2), result["Ovos A"]);
    }

    [Theory]
    [InlineData("noGrader", "ProductionRunModel must have an EggGrader defined.")]
    [InlineData("noLanes", "EggGrader does not have any TrackGroupLaneMappings defined.")]
    [InlineData("unknownProduct", "ProductionRunProduct with the specified ID not found in ProductionRunModel.")]
    public async Task Errors(string @case, string message)
    {
        // The run is mutated after construction; for "noLanes" the lane groups are emptied on the
        // entity behind the grader model.
        var run = Run();
        if (@case == "noGrader") run.EggGrader = null;
        if (@case == "noLanes") run.EggGrader!.GetEntity().LaneGroups = [];

        // A random product Id matches no run product in the "unknownProduct" case.
        var ex = await Assert.ThrowsAnyAsync<Exception>(() => Service().CalculateReplenishmentsAsync(run, @case == "unknownProduct" ? Guid.NewGuid() : null));

        Assert.Equal(message, ex.Message);
        // Only the missing lane mapping is expected to throw a plain `Exception`; the other two
        // cases throw `ArgumentException`.
        Assert.Equal(@case == "noLanes" ? typeof(Exception) : typeof(ArgumentException), ex.GetType());
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, true)]
    public async Task HasNecessaryReplenishmentsWhenEveryLineHasStock(bool allInStock, bool expected)
    {
        // One unit each for the label, tray and band. The box keeps only 7 against a need of 30,
        // yet the result is expected true, so the check looks for some stock on each required line
        // rather than the full quantity.
        if (allInStock)
            _stock.AddRange(new[] { _label, _tray, _band }.Select(p => new StockLevel { Product = p, Available = 1 }));

        Assert.Equal(expected, await Service().HasNecessaryReplenishmentsAsync(Run()));
    }
}
