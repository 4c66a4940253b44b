/*
 * Checks small shared utilities and DTOs. It covers the performance trace and paginated results
 * surviving a JSON round trip, order criteria converting to and from a serializable form, a
 * single-instance lock, and a disposable action that runs once. It also covers the raw-egg lookups
 * that `IProductService` supplies on top of `GetAllAsync`, and the GS1 barcode strings built by
 * the print DTOs.
 */
using System.Text.Json;
using Shared.Common;
using Shared.Common.Diagnostics;
using Shared.Common.Disposables;
using Shared.Common.Dtos;
using Shared.Common.Dtos.Print;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.ValueObjects;
using Shared.Interfaces;

namespace Shared.Tests.Common;

// Utilities, the default lookups of IProductService and the GS1 barcodes of the print DTOs.
public class UtilityTests
{
    /// <summary>
    /// Web defaults give camelCase names and case-insensitive reading, so the round trips show the
    /// types deserialize under those rules.
    /// </summary>
    private static readonly JsonSerializerOptions HubJson = new(JsonSerializerDefaults.Web); // SignalR's JSON protocol

    [Fact]
    public void PerfTraceRecordsMarksInOrderAndCrossesTheHub()
    {
        var trace = new PerfTrace("Document_Print", ("terminal", "T1"));
        trace.Mark("loaded");
        // The start tag goes on construction, a mark is added, then finish tags are added before
        // the serialize/deserialize round trip.
        var result = JsonSerializer.Deserialize<PerfTrace.PerfTraceResult>(JsonSerializer.Serialize(trace.Finish(("copies", "2")), HubJson), HubJson)!;

        Assert.Equal((trace.TraceId, "Document_Print"), (result.TraceId, result.Name));
        // The entries are an implicit "start", each mark in call order, then "end".
        Assert.Equal(new[] { "start", "loaded", "end" }, result.Entries.Select(e => e.Label));
        // Tags belong to the entry they were given with; a mark given no tags deserializes with
        // null `Tags`.
        Assert.Equal(("T1", null, "2"), (result.Entries[0].Tags!["terminal"], result.Entries[1].Tags, result.Entries[2].Tags!["copies"]));
        // Elapsed times never decrease from one entry to the next, and the total is at least the
        // last entry's time.
        Assert.Equal(result.Entries.Select(e => e.ElapsedMs).Order(), result.Entries.Select(e => e.ElapsedMs));
        Assert.True(result.TotalMs >= result.Entries[^1].ElapsedMs);
    }

    [Fact]
    public void SingleInstanceLockIsOwnedByTheFirstUntilReleased()
    {
        // The lock is scoped to the application directory. While the first holder is alive, a
        // second one gets no ownership.
        using (var first = SingleInstanceLock.CreateForAppDirectory())
        {
            Assert.True(first.HasOwnership);
            using var second = SingleInstanceLock.CreateForAppDirectory();
            Assert.False(second.HasOwnership);
        }
        // After the first lock is disposed, a new one can take ownership again.
        using var third = SingleInstanceLock.CreateForAppDirectory();
        Assert.True(third.HasOwnership);
    }

    [Fact]
    public void DisposableActionRunsOnce()
    {
        var runs = 0;
        var action = new DisposableAction(() => runs++);

        // The second `Dispose` must not run the action again.
        action.Dispose();
        action.Dispose();

        Assert.Equal(1, runs);
    }

    [Fact]
    public void PaginatedResultCrossesTheHub()
    {
        // The numbers are arbitrary; only their survival through the round trip is checked.
        var page = new PaginatedResult<Carrier> { Items = [new Carrier { Code = "C1" }], TotalItems = 21, PageSize = 10, TotalPages = 3, CurrentPage = 2 };

        var back = JsonSerializer.Deserialize<PaginatedResult<Carrier>>(JsonSerializer.Serialize(page, HubJson), HubJson)!;

        Assert.Equal(("C1", 21, 10, 3, 2), (Assert.Single(back.Items).Code, back.TotalItems, back.PageSize, back.TotalPages, back.CurrentPage));
    }

    [Theory]
    [InlineData(nameof(Product.Name), SortDirection.Ascending)]           // reference type: member access
    [InlineData(nameof(Product.ExpirationDays), SortDirection.Descending)] // value type: boxed
    public void OrderCriterionRoundTripsThroughItsSerializableForm(string property, SortDirection direction)
    {
        // The property name is turned into a key expression, back to the serializable form,
        // through JSON, and into an expression again.
        var criterion = SerializableOrderCriterion.ToOrderCriterion<Product>(new SerializableOrderCriterion(property, direction));
        var json = JsonSerializer.Serialize(SerializableOrderCriterion.FromOrderCriterion(criterion), HubJson);

        var back = SerializableOrderCriterion.ToOrderCriterion<Product>(JsonSerializer.Deserialize<SerializableOrderCriterion>(json, HubJson)!);

        var product = new Product { Name = "Ovos", ExpirationDays = 28 };
        // Compiling the round-tripped selector must read the same value as reflection does: "Ovos"
        // for the name, or 28 boxed for `ExpirationDays`.
        Assert.Equal((direction, typeof(Product).GetProperty(property)!.GetValue(product)), (back.Direction, back.KeySelector.Compile()(product)));
    }

    [Fact]
    public void OrderCriterionRejectsWhatIsNotAProperty()
    {
        // A computed expression is not a plain property access and is rejected; so is a name that
        // `Product` does not have.
        Assert.Throws<ArgumentException>(() => SerializableOrderCriterion.FromOrderCriterion(new OrderCriterion<Product>(p => p.Name + "x")));
        Assert.Throws<ArgumentException>(() => SerializableOrderCriterion.ToOrderCriterion<Product>(new SerializableOrderCriterion("Nope", SortDirection.Ascending)));
    }

    /// <summary>
    /// Only `GetAllAsync` works here; every other member throws. The lookups tested below are not
    /// members of this class, so they run from `IProductService` itself and must reach data only
    /// through `GetAllAsync`.
    /// </summary>
    private sealed class ProductServiceFake(params Product[] products) : IProductService
    {
        public List<(ProductFilter? Filter, string[]? Includes)> Queries { get; } = [];
        public Task<List<Product>> GetAllAsync(ProductFilter? filter = null, string[]? includes = null)
        {
            Queries.Add((filter, includes));
            return Task.FromResult(products.ToList());
        }
        public Task<Product?> FindByIdAsync(Guid id, string[]? includes = null) => throw new NotImplementedException();
        public Task<List<Product>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false) => throw new NotImplementedException();
        public Task<Product?> FindByReferenceAsync(string reference, string[]? includes = null) => throw new NotImplementedException();
        public Task<Product?> FindByBarcodeAsync(string barcode, string[]? includes = null) => throw new NotImplementedException();
        public Task<Product?> FindBySupplierReferenceAsync(Guid supplierId, string reference, string[]? includes = null) => throw new NotImplementedException();
        public Task<Product?> FindBySupplierGTINAsync(Guid supplierId, string gtin, string[]? includes = null) => throw new NotImplementedException();
        public Task<Product?> FindByPackagingGTINAsync(string gtin, string[]? includes = null) => throw new NotImplementedException();
        public Task<List<Product>> GetOfTypeAsync(Guid productTypeId, string[]? includes = null) => throw new NotImplementedException();
        public Task<PaginatedResult<Product>> GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, ProductFilter? filter = null, string[]? includes = null) => throw new NotImplementedException();
        public Task<Product?> GetFirstAsync(List<OrderCriterion<Product>>? orderCriteria = null, string[]? includes = null) => throw new NotImplementedException();
        public Task<Product?> GetLastAsync(List<OrderCriterion<Product>>? orderCriteria = null, string[]? includes = null) => throw new NotImplementedException();
        public Task<Product?> GetNextAsync(Guid currentId, List<OrderCriterion<Product>>? orderCriteria = null, string[]? includes = null) => throw new NotImplementedException();
        public Task<Product?> GetPreviousAsync(Guid currentId, List<OrderCriterion<Product>>? orderCriteria = null, string[]? includes = null) => throw new NotImplementedException();
        public Task<Product> AddAsync(Product product) => throw new NotImplementedException();
        public Task<Product> UpdateAsync(Product product) => throw new NotImplementedException();
        public Task<Product> SaveAsync(Product product) => throw new NotImplementedException();
        public Task<SaveManyResult> SaveManyAsync(List<Product> product) => throw new NotImplementedException();
        public Task<bool> DeleteAsync(Product product) => throw new NotImplementedException();
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task ProductServiceDefaultLookupsAskForActiveRawEggsOfTheSystem(bool withDefect)
    {
        // Two matches are returned in this order. The single-product lookup is expected to return
        // the first one.
        Product first = new() { Name = "Ovos sujos" }, second = new() { Name = "Ovos partidos" };
        var fake = new ProductServiceFake(first, second);
        // The variable is typed as the interface so the interface's own lookup methods can be
        // called.
        IProductService service = fake;
        Guid system = Guid.NewGuid(), defect = Guid.NewGuid();
        string[] includes = ["ProductType"];

        if (withDefect) Assert.Same(first, await service.FindRawEggProductWithDefectAsync(system, defect, includes));
        else Assert.Equal(new[] { first, second }, await service.GetRawEggProductsWithDefectAsync(system, includes));

        var (filter, passedIncludes) = Assert.Single(fake.Queries);
        // Both lookups issue one query: active status, the raw-egg type and the given system. Only
        // the single-product lookup also sets the defect; the includes are passed through
        // unchanged.
        Assert.Equal((ActivityStatus.ActiveId, ProductType.RawEggId, system, withDefect ? defect : null, includes),
            (filter!.ActivityStatusId, Assert.Single(filter.ProductTypeIds!), Assert.Single(filter.EggProductionSystemIds!), filter.EggDefectId, passedIncludes));
    }

    /// <summary>
    /// With no products returned, the single lookup gives null rather than throwing.
    /// </summary>
    [Fact]
    public async Task FindRawEggProductWithDefectIsNullWhenNoneMatches() =>
        Assert.Null(await ((IProductService)new ProductServiceFake()).FindRawEggProductWithDefectAsync(Guid.NewGuid(), Guid.NewGuid()));

    [Fact]
    public void HandlingUnitLabelGs1Barcodes()
    {
        // Only the packaging, quantity and lot fields feed the barcodes; the other required
        // members are left null.
        var product = new HandlingUnitProductPrintDto
        {
            Product = null!, Uom = null!, ContainedQuantity = 0, Quantity = 180,
            ProductPackaging = new() { Name = "Caixa 6", Quantity = 6, Gtin = "15601234567899", AltReference = "" },
            Lot = new() { Code = "L7", EggProducerCode = "3PT1234567", TradeLotCode = "T0507", LayDate = null, BestBeforeDate = new DateTime(2025, 5, 29) },
        };
        var unit = new HandlingUnitPrintDto { SeriesCode = "A", HandlingUnitIdentifier = "356012340000000018", HandlingUnitProducts = [product], OriginDocument = null! };

        // (02) carries the packaging GTIN, (37) the quantity 180 and (15) the best-before date
        // 2025-05-29 as 250529. (10) uses the trade lot code, not "L7". (00) carries the handling
        // unit identifier.
        Assert.Equal(("(02)15601234567899(37)180(15)250529", "(10)T0507", "(00)356012340000000018"), (unit.Gs1Barcode1, unit.Gs1Barcode2, unit.Gs1Barcode3));
    }

    [Fact]
    public void PackagingLabelGs1BarcodesAndDigitalLink()
    {
        var label = new PackagingLabelDto
        {
            ProductName = "Ovos M", PackingCenterCode = "PT123", PackingCenterName = "Centro", EggGradeCode = "A", SizesCode = "M", SizesDescription = "Médio",
            PackingDate = new DateTime(2025, 5, 1), BestBeforeDate = new DateTime(2025, 5, 29), LotCode = "L7", TradeLotCode = "T0507", Quantity = 6, Gtin = "5601234567892",
        };

        // (01) carries the GTIN, (15) the best-before date and (30) the quantity 6. The QR code is
        // a GS1 Digital Link carrying the same values as path segments and query parameters.
        Assert.Equal(("(01)5601234567892(15)250529(30)6", "(10)T0507", "https://id.gs1.org/01/5601234567892/10/T0507?15=250529&30=6"), (label.Gs1Barcode1, label.Gs1Barcode2, label.QRCode));
    }
}
