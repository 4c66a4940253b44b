using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Interfaces;

namespace Shared.Client.Services;

/// <summary>
/// Interpreta os códigos de barras lidos nos terminais: código do artigo (código de barras ou GTIN),
/// etiqueta de unidade logística (SSCC) ou código GS1 com os seus AIs.
/// </summary>
public class BarcodeProcessor
{
    private static readonly string[] ProductIncludes = [nameof(Product.ProductPackagings)];

    private readonly IProductService _productService;
    private readonly IHandlingUnitService _handlingUnitService;
    private readonly IInventoryService _inventoryService;

    private List<Product> _products = [];

    public BarcodeProcessor(IProductService productService, IHandlingUnitService handlingUnitService, IInventoryService inventoryService)
    {
        _productService = productService;
        _handlingUnitService = handlingUnitService;
        _inventoryService = inventoryService;
    }

    /// <summary>Carrega os artigos ativos com as suas embalagens, onde são procurados os códigos lidos.</summary>
    public async Task InitializeAsync()
    {
        _products = await _productService.GetAllAsync(new ProductFilter { ActivityStatusId = ActivityStatus.ActiveId }, ProductIncludes);
    }

    /// <summary>
    /// Lê um código numa saída de mercadoria: o artigo pelo seu código de barras ou GTIN; a unidade logística pela sua etiqueta
    /// (ou pelo SSCC de um código GS1), com o artigo que contém; os restantes códigos GS1 ficam <see cref="BarcodeType.Unknown"/>
    /// com os seus AIs e o artigo do GTIN (do artigo ou de uma embalagem).
    /// </summary>
    public async Task<BarcodeParseResult> ProcessOutgoing(string barcode)
    {
        var code = barcode?.Trim() ?? string.Empty;
        if (code.Length == 0)
            return new BarcodeParseResult();

        var product = FindProductByCode(code);
        if (product != null)
            return new BarcodeParseResult { BarcodeType = BarcodeType.Product, Product = product };

        var gs1Data = Gs1Data.Parse(code);

        var handlingUnit = await _handlingUnitService.FindByLabelCodeAsync(gs1Data?.Sscc ?? code);
        if (handlingUnit != null)
        {
            return new BarcodeParseResult
            {
                BarcodeType = BarcodeType.HandlingUnit,
                Gs1Data = gs1Data,
                HandlingUnit = handlingUnit,
                Product = await FindHandlingUnitProductAsync(handlingUnit)
            };
        }

        if (gs1Data == null)
            return new BarcodeParseResult();

        var gtin = gs1Data.Gtin ?? gs1Data.TradeItemGtin;
        return new BarcodeParseResult
        {
            Gs1Data = gs1Data,
            Product = string.IsNullOrWhiteSpace(gtin) ? null : FindProductByGtin(gtin)
        };
    }

    private Product? FindProductByCode(string code)
    {
        return _products.FirstOrDefault(p => p.Barcode == code)
            ?? _products.FirstOrDefault(p => !string.IsNullOrEmpty(p.GTIN) && p.GTIN == code);
    }

    private Product? FindProductByGtin(string gtin)
    {
        var trimmedGtin = gtin.TrimStart('0');
        return _products.FirstOrDefault(p => !string.IsNullOrEmpty(p.GTIN) && p.GTIN.TrimStart('0') == trimmedGtin)
            ?? _products.FirstOrDefault(p => (p.ProductPackagings ?? []).Any(pp => !string.IsNullOrEmpty(pp.GTIN) && pp.GTIN.TrimStart('0') == trimmedGtin));
    }

    private async Task<Product?> FindHandlingUnitProductAsync(HandlingUnit handlingUnit)
    {
        var stockLevels = await _inventoryService.GetStockLevelsAsync(new InventoryFilter { HandlingUnitId = handlingUnit.Id });
        var stockProduct = stockLevels.Select(sl => sl.Product).FirstOrDefault(p => p != null);
        if (stockProduct == null)
            return null;

        return _products.FirstOrDefault(p => p.Id == stockProduct.Id) ?? stockProduct;
    }
}
