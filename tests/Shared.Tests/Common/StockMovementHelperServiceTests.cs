/*
 * Checks that the stock movement helper turns a whole stock level into a finished "MS" document
 * moving it from the level's location to a destination. The service looks up the document type
 * through `GetAllAsync` and the status through `FindByCodeAsync`, both faked here. The last test
 * checks the finished-goods confirmation flag on `ProductionBatchModel`.
 */
using Shared.Common.Entities;
using Shared.Common.Models;
using Shared.Interfaces;
using Shared.Services;

namespace Shared.Tests.Common;

// Stock movements of the production screens.
public class StockMovementHelperServiceTests
{
    /// <summary>
    /// The service has to find this type among the list by its "MS" code.
    /// </summary>
    private readonly DocumentType _ms = new() { Id = Guid.NewGuid(), Code = "MS" };
    /// <summary>
    /// The status fake returns this only for "finished" and null for any other code.
    /// </summary>
    private readonly DocumentStatus _finished = new() { Id = Guid.NewGuid(), Code = "finished" };

    private StockMovementHelperService Service(List<DocumentType> types) => new(
        Fake<IDocumentStatusService>.With(("FindByCodeAsync", a => Task.FromResult<DocumentStatus?>((string)a[0]! == "finished" ? _finished : null))),
        Fake<IDocumentTypeService>.With(("GetAllAsync", _ => Task.FromResult(types))));

    [Fact]
    public async Task MovesTheWholeStockLevelToTheDestination()
    {
        var series = new Series { Id = Guid.NewGuid() };
        var stockLevel = new StockLevel
        {
            Product = new Product { Id = Guid.NewGuid(), UOMId = Guid.NewGuid() },
            ProductPackaging = new ProductPackaging { Id = Guid.NewGuid() },
            Location = new Location { Id = Guid.NewGuid() },
            Lot = new Lot { Id = Guid.NewGuid() },
            HandlingUnit = new HandlingUnit { Id = Guid.NewGuid() },
            Quantity = 360,
        };
        var destination = new Location { Id = Guid.NewGuid() };

        // A "GT" type comes first, so the type must be picked by code, not by position.
        var document = await Service([new DocumentType { Id = Guid.NewGuid(), Code = "GT" }, _ms]).CreateMSDocumentAsync(series, stockLevel, destination);

        Assert.Equal((series.Id, _ms.Id, _finished.Id), (document.SeriesId, document.DocumentTypeId, document.DocumentStatusId));
        // Origin is the stock level's location; destination is the given location, on both the
        // header and the allocation.
        Assert.Equal((stockLevel.Location.Id, destination.Id), (document.OriginLocationId, document.DestinationLocationId));
        var line = Assert.Single(document.DocumentLines);
        // The UOM comes from the product. The whole 360 goes onto one line and one allocation.
        Assert.Equal((stockLevel.Product.Id, stockLevel.ProductPackaging.Id, stockLevel.Product.UOMId, 360m), (line.ProductId, line.ProductPackagingId, line.UOMId, line.Quantity));
        var allocation = Assert.Single(line.DocumentLineAllocations);
        Assert.Equal((stockLevel.Lot.Id, stockLevel.Location.Id, destination.Id, 360m), (allocation.LotId, allocation.OriginLocationId, allocation.DestinationLocationId, allocation.Quantity));
        // The handling unit stays the same; only the location changes.
        Assert.Equal((stockLevel.HandlingUnit.Id, stockLevel.HandlingUnit.Id), (allocation.OriginHandlingUnitId, allocation.DestinationHandlingUnitId));
    }

    [Fact]
    public async Task WithoutTheMSDocumentTypeItFails()
    {
        var stockLevel = new StockLevel { Product = new Product { Id = Guid.NewGuid() }, Location = new Location { Id = Guid.NewGuid() } };

        // With no "MS" type among the types, creation fails.
        await Assert.ThrowsAnyAsync<Exception>(() => Service([]).CreateMSDocumentAsync(new Series(), stockLevel, new Location()));
    }

    [Fact]
    public void ABatchAwaitsItsFinishedProductsUntilTheyAreConfirmed()
    {
        // Awaiting starts true because `IsAwaitingConfirmation` is set and finished goods are not
        // yet confirmed.
        var batch = new ProductionBatchModel(new ProductionBatch { IsAwaitingConfirmation = true }, new ProductionRunModel());
        var changed = new List<string?>();
        batch.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        Assert.True(batch.IsAwaitingFinishedProductsConfirmation);
        // Confirming must clear the derived flag and raise `PropertyChanged` for it, so bound
        // screens refresh.
        batch.FinishedGoodsConfirmed = true;

        Assert.False(batch.IsAwaitingFinishedProductsConfirmation);
        Assert.Contains(nameof(ProductionBatchModel.IsAwaitingFinishedProductsConfirmation), changed);
    }
}
