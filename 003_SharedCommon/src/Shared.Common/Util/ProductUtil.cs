using Shared.Common.Entities;

namespace Shared.Util;

public static class ProductUtil
{
    /// <summary>Códigos dos tamanhos do produto (ex.: "M/L"); o tamanho do produto quando não tem mapeamentos.</summary>
    public static string GetEggSizeCode(Product product) => string.Join("/", GetEggSizes(product).Select(s => s.Code));

    /// <summary>Descrições dos tamanhos do produto (ex.: "Médio/Grande").</summary>
    public static string GetEggSizeDescription(Product product) => string.Join("/", GetEggSizes(product).Select(s => s.Name));

    private static IEnumerable<EggSize> GetEggSizes(Product product)
    {
        var sizes = (product.ProductEggSizeMappings ?? [])
            .Select(m => m.EggSize)
            .Where(s => s != null)
            .DistinctBy(s => s.Id)
            .OrderBy(s => s.Code)
            .ToList();

        return sizes.Count > 0 || product.EggSize == null ? sizes : [product.EggSize];
    }
}
