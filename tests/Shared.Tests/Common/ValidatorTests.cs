/*
 * Checks the master-data validators and the production run validators. Each validator returns one
 * `ValidationResult` holding the first failing reason, or a valid empty result. Each group starts
 * from a baseline entity that passes. A dictionary of named edits then breaks exactly one rule, or
 * takes a branch that must still pass, and the theory pairs each edit with its expected Portuguese
 * message.
 */
using Data.Entities.Enums;
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.Enums;
using Shared.Common.Validators;

namespace Shared.Tests.Common;

// Master data, and a production run and its supplies.
public class ValidatorTests
{
    /// <summary>
    /// A result is valid exactly when the reason is empty, so `R(reason)` is the whole expected
    /// result for every case.
    /// </summary>
    private static ValidationResult R(string reason) => new(reason == "", reason);
    private static readonly ValidationResult Ok = R("");

    /// <summary>
    /// A packaged egg with lot tracking, production lot type, one size, one packaging with a valid
    /// GTIN-13 and lines, and one supplier with a valid GTIN-8.
    /// </summary>
    private static Product PackagedEgg() => new()
    {
        Name = "Ovos M (6)",
        ProductType = new ProductType { Code = "packagedegg", LotType = new LotType { Code = "production" } },
        UOM = new UOM(),
        ActivityStatus = new ActivityStatus(),
        StockTrackingType = new StockTrackingType { Code = "lot" },
        ProductEggSizeMappings = [new ProductEggSizeMapping()],
        ProductPackagings = [new ProductPackaging { Name = "Caixa 6", UOM = new UOM(), Quantity = 6, GTIN = "5601234567892", ProductPackagingLines = [new ProductPackagingLine()] }],
        ProductSuppliers = [new ProductSupplier { SupplierId = Guid.NewGuid(), GTIN = "96385074" }],
    };

    [Fact]
    public void ProductWithPackagingAndSupplierIsValid() =>
        Assert.Equal(Ok, new ProductValidator().Validate(PackagedEgg()));

    /// <summary>
    /// Each entry edits the baseline in place. The raw-egg entries build on one another, with
    /// grade, system and then days, which shows the raw-egg rules are checked in that order.
    /// </summary>
    private static readonly Dictionary<string, Action<Product>> ProductEdits = new()
    {
        ["name"] = p => p.Name = " ",
        ["type"] = p => p.ProductType = null!,
        ["uom"] = p => p.UOM = null!,
        ["status"] = p => p.ActivityStatus = null!,
        ["tracking"] = p => p.StockTrackingType = null!,
        ["trackingNotLot"] = p => p.StockTrackingType.Code = "none",
        ["purchaseUom"] = p => p.CanBePurchased = true,
        ["salesUom"] = p => p.CanBeSold = true,
        ["rawGrade"] = p => p.ProductType = new ProductType { Code = "rawegg" },
        ["rawSystem"] = p => { p.ProductType = new ProductType { Code = "rawegg" }; p.EggGrade = new EggGrade(); },
        ["rawDays"] = p => { p.ProductType = new ProductType { Code = "rawegg" }; p.EggGrade = new EggGrade(); p.EggProductionSystem = new EggProductionSystem(); },
        ["sizes"] = p => p.ProductEggSizeMappings = [],
        ["packName"] = p => p.ProductPackagings[0].Name = "",
        ["packUom"] = p => p.ProductPackagings[0].UOM = null!,
        ["packQty"] = p => p.ProductPackagings[0].Quantity = 0,
        ["packGtin"] = p => p.ProductPackagings[0].GTIN = "5601234567893",
        ["packLines"] = p => p.ProductPackagings[0].ProductPackagingLines = null!,
        ["supplier"] = p => p.ProductSuppliers[0].SupplierId = null,
        ["supplierGtin"] = p => p.ProductSuppliers[0].GTIN = "12345",
        // branches that must still pass
        ["customLotType"] = p => { p.ProductType.LotType.Code = "custom"; p.StockTrackingType.Code = "none"; },
        ["noLotType"] = p => { p.ProductType.LotType = null!; p.StockTrackingType.Code = "none"; },
        ["rawIgnoresPackagings"] = p => { p.ProductType = new ProductType { Code = "rawegg" }; p.EggGrade = new(); p.EggProductionSystem = new(); p.ExpirationDays = 28; p.ProductPackagings[0].GTIN = "x"; p.ProductEggSizeMappings = null!; },
        ["supplierWithoutGtin"] = p => p.ProductSuppliers[0].GTIN = "",
        ["sellableWithUoms"] = p => { p.CanBeSold = p.CanBePurchased = true; p.DefaultSalesUOM = p.DefaultPurchaseUOM = new UOM(); },
    };

    /// <summary>
    /// "trackingNotLot" fails because the lot type is "production", but "customLotType" and
    /// "noLotType" accept "none". "packGtin" changes only the check digit, from 2 to 3.
    /// "rawIgnoresPackagings" shows that for raw eggs a bad packaging GTIN and null sizes are
    /// accepted once 28 expiration days are set.
    /// </summary>
    [Theory]
    [InlineData("name", "Nome inválido ou vazio")]
    [InlineData("type", "Tipo inválido ou vazio")]
    [InlineData("uom", "Unidade inválida ou vazia")]
    [InlineData("status", "Estado inválido ou vazio")]
    [InlineData("tracking", "Controlo de Stock inválido ou vazio")]
    [InlineData("trackingNotLot", "Controlo de Stock inválido")]
    [InlineData("purchaseUom", "Unidade de Compra predefinida inválida ou vazia")]
    [InlineData("salesUom", "Unidade de Venda predefinida inválida ou vazia")]
    [InlineData("rawGrade", "Categoria inválida ou vazia")]
    [InlineData("rawSystem", "Modo de Produção inválido ou vazio")]
    [InlineData("rawDays", "Dias de Validade inválido")]
    [InlineData("sizes", "Tem que selecionar pelo menos um tamanho")]
    [InlineData("packName", "Nome inválido ou vazio")]
    [InlineData("packUom", "Unidade inválida ou vazia")]
    [InlineData("packQty", "Quantidade inválida ou vazia")]
    [InlineData("packGtin", "GTIN inválido: 5601234567893")]
    [InlineData("packLines", "Sem Materiais de Embalamento")]
    [InlineData("supplier", "Fornecedor inválido ou vazio")]
    [InlineData("supplierGtin", "Fornecedor - GTIN inválido: 12345")]
    [InlineData("customLotType", "")]
    [InlineData("noLotType", "")]
    [InlineData("rawIgnoresPackagings", "")]
    [InlineData("supplierWithoutGtin", "")]
    [InlineData("sellableWithUoms", "")]
    public void ProductRules(string edit, string reason)
    {
        var product = PackagedEgg();
        // Applies one edit to a fresh baseline, so no two cases affect each other.
        ProductEdits[edit](product);
        Assert.Equal(R(reason), new ProductValidator().Validate(product));
    }

    /// <summary>
    /// Only 8, 12, 13 or 14 digits are accepted, with a GS1 mod-10 check digit. For 5601234567892,
    /// weights 3,1,3,… from the right over the first 12 digits sum to 118, and (10 − 8) mod 10 = 2
    /// matches the last digit; ending in 0 fails.
    /// </summary>
    [Theory]
    [InlineData("96385074", true)]        // GTIN-8
    [InlineData("036000291452", true)]    // GTIN-12
    [InlineData("5601234567892", true)]   // GTIN-13
    [InlineData("15601234567899", true)]  // GTIN-14
    [InlineData("5601234567890", false)]  // wrong check digit
    [InlineData("560123456789A", false)]
    [InlineData("56012345678", false)]    // 11 digits
    [InlineData(" 5601234567892", false)]
    public void SupplierGtinNeedsLengthDigitsAndCheckDigit(string gtin, bool valid) =>
        Assert.Equal(valid, new ProductSupplierValidator().Validate(new ProductSupplier { SupplierId = Guid.NewGuid(), GTIN = gtin }).IsValid);

    /// <summary>
    /// A global unit needs a category and a non-zero factor. A product unit passes with neither,
    /// but it needs a base unit.
    /// </summary>
    [Theory]
    [InlineData("", "kg", UomType.Global, true, 1, false, "Nome inválido ou vazio")]
    [InlineData("Quilo", " ", UomType.Global, true, 1, false, "Abreviatura inválida ou vazia")]
    [InlineData("Quilo", "kg", UomType.Global, false, 1, false, "Categoria inválida ou vazia")]
    [InlineData("Quilo", "kg", UomType.Global, true, 0, false, "Fator de Conversão inválido ou vazio")]
    [InlineData("Quilo", "kg", UomType.Global, true, 1, false, "")]
    [InlineData("Caixa", "cx", UomType.Product, false, 0, false, "Unidade Base inválida ou vazia")]
    [InlineData("Caixa", "cx", UomType.Product, false, 0, true, "")]
    public void UomRules(string name, string abbreviation, UomType type, bool hasCategory, decimal factor, bool hasBase, string reason)
    {
        // The unused references are set to null to test their absence.
        var uom = new UOM { Name = name, Abbreviation = abbreviation, UomType = type, Factor = factor, Category = hasCategory ? new UOMCategory() : null!, BaseUom = hasBase ? new UOM() : null! };
        Assert.Equal(R(reason), new UomValidator().Validate(uom));
    }

    /// <summary>
    /// An alternative unit needs a unit and a non-zero factor to base.
    /// </summary>
    [Theory]
    [InlineData(false, 12, "Unidade Alternativa - Unidade inválida ou vazia")]
    [InlineData(true, 0, "Unidade Alternativa - Fator inválido ou vazio")]
    [InlineData(true, 12, "")]
    public void ProductUomRules(bool hasUom, decimal factor, string reason) =>
        Assert.Equal(R(reason), new ProductUomValidator().Validate(new ProductUom { UOM = hasUom ? new UOM() : null!, ToBaseFactor = factor }));

    /// <summary>
    /// The failing producer codes show that the first digit must be 0–3 ("4PT…" fails), the country
    /// letters must be uppercase, seven digits must follow and no spaces are allowed. An empty code
    /// fails too.
    /// </summary>
    [Theory]
    [InlineData("", "500100200", "Quinta", "3PT1234567", "Fornecedor - Código inválido ou vazio")]
    [InlineData("F1", "", "Quinta", "3PT1234567", "Fornecedor - Nº Contribuinte inválido ou vazio")]
    [InlineData("F1", "500100200", " ", "3PT1234567", "Fornecedor - Nome inválido ou vazio")]
    [InlineData("F1", "500100200", "Quinta", "3PT1234567", "")]
    [InlineData("F1", "500100200", "Quinta", "4PT1234567", "Pavilhão de Ovos - Codigo de Produtor inválido ou vazio")] // mode 0..3
    [InlineData("F1", "500100200", "Quinta", "3pt1234567", "Pavilhão de Ovos - Codigo de Produtor inválido ou vazio")]
    [InlineData("F1", "500100200", "Quinta", "3PT", "Pavilhão de Ovos - Codigo de Produtor inválido ou vazio")]
    [InlineData("F1", "500100200", "Quinta", "3 PT 1234567", "Pavilhão de Ovos - Codigo de Produtor inválido ou vazio")]
    [InlineData("F1", "500100200", "Quinta", "", "Pavilhão de Ovos - Codigo de Produtor inválido ou vazio")]
    public void SupplierRulesIncludingEggProducerCode(string code, string vat, string name, string eggProducerCode, string reason)
    {
        // The first laying house is always valid, so each case tests only the second one.
        var supplier = new Supplier { Code = code, VatNumber = vat, Name = name, SupplierLayingHouses = [new() { EggProducerCode = "1PT0000001" }, new() { EggProducerCode = eggProducerCode }] };
        Assert.Equal(R(reason), new SupplierValidator().Validate(supplier));
    }

    /// <summary>
    /// The name must start with a letter or digit and contain only letters, digits, "-" and "_", so
    /// an extension like ".frx" is rejected.
    /// </summary>
    [Theory]
    [InlineData("", "Nome inválido ou vazio")]
    [InlineData("_etiqueta", "Nome tem que começar com uma letra/numero")]
    [InlineData("etiqueta.frx", "Nome só pode conter letras, números, '-' e '_'")]
    [InlineData("Etiqueta_Palete-2", "")]
    public void ReportFileNameRules(string name, string reason) =>
        Assert.Equal(R(reason), new ReportFileValidator().Validate(name));

    // A production run and its supplies.

    private static ProductionRunSupply Supply() => new()
    {
        EggProducerTypeCode = EggProducerTypeCode.External,
        LayDate = DateTime.Today,
        InfeedTypeCode = InfeedTypeCode.Loader,
        EggProductionSystem = new EggProductionSystem(),
        ProductionRunSupplyStatus = new ProductionRunSupplyStatus { Code = "active" },
        TracksStr = "1,2",
        ProductionRunSupplyBatches = [new ProductionRunSupplyBatch { ProductionBatchId = Guid.NewGuid() }],
    };

    /// <summary>
    /// A run dated today with every required reference, one closed batch (one hour long), one valid
    /// supply and one product with planned quantity 0, which passes.
    /// </summary>
    private static ProductionRun Run() => new()
    {
        Date = DateTime.Today,
        EggGrader = new EggGrader(),
        PackingCenterLocation = new Location(),
        OriginLocation = new Location(),
        DestinationLocation = new Location(),
        ProductionRunStatus = new ProductionRunStatus(),
        ProductionBatches = [new ProductionBatch { BatchCode = "L1", StartDateTime = DateTime.Today, EndDateTime = DateTime.Today.AddHours(1) }],
        ProductionRunSupplies = [Supply()],
        ProductionRunProducts = [new ProductionRunProduct { Product = new Product { Name = "Ovos M" }, BOM = new BOM(), ProductionState = new ProductionState(), PlannedQuantity = 0 }],
    };

    [Fact]
    public void ProductionRunWithBatchSupplyAndProductIsValid() =>
        Assert.Equal(Ok, new ProductionRunValidator().Validate(Run()));

    /// <summary>
    /// "openBatch" and "noChildren" must pass, so a batch without an end and null child collections
    /// are both accepted.
    /// </summary>
    private static readonly Dictionary<string, Action<ProductionRun>> RunEdits = new()
    {
        ["before2000"] = r => r.Date = new DateTime(1999, 12, 31),
        ["future"] = r => r.Date = DateTime.UtcNow.AddDays(3),
        ["grader"] = r => r.EggGrader = null!,
        ["packingCenter"] = r => r.PackingCenterLocation = null!,
        ["origin"] = r => r.OriginLocation = null!,
        ["destination"] = r => r.DestinationLocation = null!,
        ["status"] = r => r.ProductionRunStatus = null!,
        ["batchCode"] = r => r.ProductionBatches[0].BatchCode = "",
        ["batchEnd"] = r => r.ProductionBatches[0].EndDateTime = DateTime.Today.AddHours(-1),
        ["supply"] = r => r.ProductionRunSupplies[0].LayDate = null,
        ["product"] = r => r.ProductionRunProducts[0].Product = null!,
        ["bom"] = r => r.ProductionRunProducts[0].BOM = null!,
        ["state"] = r => r.ProductionRunProducts[0].ProductionState = null!,
        ["planned"] = r => r.ProductionRunProducts[0].PlannedQuantity = -1,
        ["openBatch"] = r => r.ProductionBatches[0].EndDateTime = null,
        ["noChildren"] = r => { r.ProductionBatches = null!; r.ProductionRunSupplies = null!; r.ProductionRunProducts = null!; },
    };

    /// <summary>
    /// Child errors are prefixed with their kind and, where present, the batch code or product
    /// name. A product with no product gets "Produto:" alone. "supply" shows a supply's own error
    /// bubbling up with the same text.
    /// </summary>
    [Theory]
    [InlineData("before2000", "Data inválida")]
    [InlineData("future", "Data inválida")]
    [InlineData("grader", "Classificadora inválida ou vazia")]
    [InlineData("packingCenter", "Centro de Classificação inválido ou vazio")]
    [InlineData("origin", "Armazem Componentes inválido ou vazio")]
    [InlineData("destination", "Armazem Produto Acabado inválido ou vazio")]
    [InlineData("status", "Estado inválido ou vazio")]
    [InlineData("batchCode", "Lote de Produção: Código inválido ou vazio")]
    [InlineData("batchEnd", "Lote de Produção L1: Data de fim anterior à data de início")]
    [InlineData("supply", "Fornecimento: Data de Postura inválida ou vazia")]
    [InlineData("product", "Produto: Produto inválido ou vazio")]
    [InlineData("bom", "Produto Ovos M: Lista de Materiais inválida ou vazia")]
    [InlineData("state", "Produto Ovos M: Estado inválido ou vazio")]
    [InlineData("planned", "Produto Ovos M: Quantidade planeada inválida")]
    [InlineData("openBatch", "")]
    [InlineData("noChildren", "")]
    public void ProductionRunRules(string edit, string reason)
    {
        var run = Run();
        RunEdits[edit](run);
        // Only the first failing rule is reported, and each edit breaks a single rule.
        Assert.Equal(R(reason), new ProductionRunValidator().Validate(run));
    }

    /// <summary>
    /// An active supply needs batches. A "waiting" supply may have an empty batch list.
    /// </summary>
    private static readonly Dictionary<string, Action<ProductionRunSupply>> SupplyEdits = new()
    {
        ["producerType"] = s => s.EggProducerTypeCode = null,
        ["layDate"] = s => s.LayDate = null,
        ["infeed"] = s => s.InfeedTypeCode = null,
        ["system"] = s => s.EggProductionSystem = null!,
        ["status"] = s => s.ProductionRunSupplyStatus = null!,
        ["tracks"] = s => s.TracksStr = " ",
        ["activeWithoutBatch"] = s => s.ProductionRunSupplyBatches = null!,
        ["batch"] = s => s.ProductionRunSupplyBatches[0].ProductionBatchId = null,
        ["dirty"] = s => s.ProductionRunSupplyBatches[0].DirtyQuantity = -1,
        ["cracked"] = s => s.ProductionRunSupplyBatches[0].CrackedQuantity = -1,
        ["waitingWithoutBatch"] = s => { s.ProductionRunSupplyStatus.Code = "waiting"; s.ProductionRunSupplyBatches = []; },
    };

    /// <summary>
    /// The dirty and cracked counts fail only when negative; the baseline's zero passes.
    /// </summary>
    [Theory]
    [InlineData("producerType", "Fornecimento: Tipo Produtor inválido ou vazio")]
    [InlineData("layDate", "Fornecimento: Data de Postura inválida ou vazia")]
    [InlineData("infeed", "Fornecimento: Método Indrodução inválido ou vazio")]
    [InlineData("system", "Fornecimento: Modo Produção inválido ou vazio")]
    [InlineData("status", "Fornecimento: Estado inválido ou vazio")]
    [InlineData("tracks", "Fornecimento: Zonas inválidas ou vazias")]
    [InlineData("activeWithoutBatch", "Fornecimento: Lote de Produção vazio ou inválido")]
    [InlineData("batch", "Fornecimento: Lote de Produção inválido ou vazio")]
    [InlineData("dirty", "Fornecimento: Quantidade de ovos sujos inválida")]
    [InlineData("cracked", "Fornecimento: Quantidade de ovos partidos inválida")]
    [InlineData("waitingWithoutBatch", "")]
    public void ProductionRunSupplyRules(string edit, string reason)
    {
        var supply = Supply();
        SupplyEdits[edit](supply);
        // The supply is validated on its own here; the same messages appear inside run validation.
        Assert.Equal(R(reason), new ProductionRunSupplyValidator().Validate(supply));
    }
}
