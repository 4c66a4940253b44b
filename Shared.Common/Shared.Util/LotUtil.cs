using Shared.Common.Entities;

namespace Shared.Util;

/// <summary>
/// Sets each foreign key and its navigation together, so the lot has both ids and objects; every
/// entity argument must be non-null.
/// </summary>
public static class LotUtil
{
    /// <summary>Lote de ovo cru à entrada do pavilhão: produto, data de postura, modo de produção e código de produtor.</summary>
    public static Lot CreateHatcheryLot(
        LotType lotType,
        Series series,
        Product product,
        DateTime layDate,
        EggProductionSystem eggProductionSystem,
        string eggProducerCode) => new()
    {
        LotTypeId = lotType.Id,
        LotType = lotType,
        SeriesId = series.Id,
        Series = series,
        ProductId = product.Id,
        Product = product,
        LayDate = layDate,
        EggProductionSystemId = eggProductionSystem.Id,
        EggProductionSystem = eggProductionSystem,
        EggProducerCode = eggProducerCode,
    };
}
