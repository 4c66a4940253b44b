using Shared.Common.Entities;

namespace Shared.Util;

public static class ProductUtil
{
    /// <summary>What a production run reads of the product that it makes: its type, unit, grade, sizes, technical sheets and packagings.</summary>
    public static string[] ProductionRunIncludes =>
    [
        nameof(Product.ProductType),
        nameof(Product.UOM),
        nameof(Product.EggGrade),
        nameof(Product.EggSize),
        nameof(Product.EggProductionSystem),
        nameof(Product.ProductEggSizeMappings),
        $"{nameof(Product.ProductEggSizeMappings)}.{nameof(ProductEggSizeMapping.EggSize)}",
        nameof(Product.BOMs),
        $"{nameof(Product.BOMs)}.{nameof(BOM.Lines)}",
        $"{nameof(Product.BOMs)}.{nameof(BOM.Lines)}.{nameof(BOMLine.Product)}",
        $"{nameof(Product.BOMs)}.{nameof(BOM.Lines)}.{nameof(BOMLine.Product)}.{nameof(Product.ProductType)}",
        nameof(Product.ProductPackagings),
        $"{nameof(Product.ProductPackagings)}.{nameof(ProductPackaging.UOM)}",
        $"{nameof(Product.ProductPackagings)}.{nameof(ProductPackaging.ProductPackagingLines)}",
        $"{nameof(Product.ProductPackagings)}.{nameof(ProductPackaging.ProductPackagingLines)}.{nameof(ProductPackagingLine.Product)}",
        $"{nameof(Product.ProductPackagings)}.{nameof(ProductPackaging.ProductPackagingLines)}.{nameof(ProductPackagingLine.Product)}.{nameof(Product.ProductType)}",
    ];

    /// <summary>Códigos dos tamanhos do produto (ex.: "M/L"); o tamanho do produto quando não tem mapeamentos.</summary>
    public static string GetEggSizeCode(this Product product) => string.Join("/", GetEggSizes(product).Select(s => s.Code));

    /// <summary>Descrições dos tamanhos do produto (ex.: "Médio/Grande").</summary>
    public static string GetEggSizeDescription(this Product product) => string.Join("/", GetEggSizes(product).Select(s => s.Name));

    /// <summary>
    /// Mapped sizes take precedence over the product's own size. Duplicates by id are dropped and
    /// the rest ordered by code, so the joined text is stable.
    /// </summary>
    private static IEnumerable<EggSize> GetEggSizes(Product product)
    {
        // A null mapping list, or mappings whose size is not loaded, count as empty, so mapping
        // sizes must be included to be seen.
        var sizes = (product.ProductEggSizeMappings ?? [])
            .Select(m => m.EggSize)
            .Where(s => s != null)
            .DistinctBy(s => s.Id)
            .OrderBy(s => s.Code)
            .ToList();

        // With no mapped sizes and no own size, the result is empty and the joined text is an
        // empty string.
        return sizes.Count > 0 || product.EggSize == null ? sizes : [product.EggSize];
    }
}
