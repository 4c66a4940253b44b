/*
 * Checks that LotUtil.CreateHatcheryLot copies into a new lot the ids of the lot type, series,
 * product and egg production system, along with the lay date and the producer code.
 */
using Shared.Common.Entities;
using Shared.Util;

namespace Shared.Tests.Common;

public class LotUtilTests
{
    [Fact]
    public void CreateHatcheryLot_HoldsTheRawEggData()
    {
        var lotType = new LotType { Id = Guid.NewGuid(), Code = "rawegg" };
        var series = new Series { Id = Guid.NewGuid(), Code = "A" };
        var product = new Product { Id = Guid.NewGuid(), Name = "Ovo cru" };
        var system = new EggProductionSystem { Id = Guid.NewGuid(), Code = 3 };
        var layDate = new DateTime(2025, 5, 1);

        var lot = LotUtil.CreateHatcheryLot(lotType, series, product, layDate, system, "3PT1234567");

        Assert.Equal((lotType.Id, series.Id, product.Id, system.Id), (lot.LotTypeId, lot.SeriesId, lot.ProductId, lot.EggProductionSystemId));
        // The product is kept as the same object, not only by its id.
        Assert.Same(product, lot.Product);
        Assert.Equal(layDate, lot.LayDate);
        Assert.Equal("3PT1234567", lot.EggProducerCode);
        // The new lot has no id yet.
        Assert.Null(lot.Id);
    }
}
