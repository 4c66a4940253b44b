/*
 * Tests DocumentModel and its line and allocation models writing through to the wrapped Document.
 * It also covers DocumentValidator reporting the single broken field, Gs1Data parsing and
 * BarcodeProcessor lookups. Edits to child models land in the entity's lists and raise
 * DocumentLines on the document. ValidDocument is the baseline that passes, and each validator
 * case breaks one field of it. The barcode test fakes the product, handling unit and inventory
 * services and calls InitializeAsync before ProcessOutgoing.
 */
using Shared.Client.Services;
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.Validators;
using Shared.Interfaces;

namespace Shared.Tests.Common;

// The document screens: the document edit models, the document validator and the barcode processor under the RM and EX screens.
public class DocumentModelTests
{
    [Fact]
    public void DocumentModelEditsReachTheEntity()
    {
        var address = new CustomerAddress { Id = Guid.NewGuid(), Address = "Rua 1" };
        var customer = new Customer { Id = Guid.NewGuid(), Name = "Cliente", CustomerAddresses = [address] };
        var status = new DocumentStatus { Id = DocumentStatus.OpenId, Code = "open" };
        var location = new Location { Id = Guid.NewGuid() };
        var document = new DocumentModel();

        // Setting the customer model fills both the Customer navigation and CustomerId on the
        // entity.
        document.Customer = new CustomerModel(customer);
        document.DocumentStatus = status;
        document.OriginLocation = location;

        var entity = document.GetEntity();
        Assert.Equal((customer, customer.Id, status.Id, location.Id), (entity.Customer, entity.CustomerId, entity.DocumentStatusId, entity.OriginLocationId));
        // The customer's address list is carried over as the same instances.
        Assert.Same(address, document.Customer!.CustomerAddresses.Single());
        Assert.True(document.IsChanged);
    }

    [Fact]
    public void LinesAndAllocationsFollowTheEntityLists()
    {
        var product = new Product { Id = Guid.NewGuid(), Name = "Ovos M" };
        var entity = new Document { DocumentLines = [new DocumentLine { LineNumber = 1, Product = product, ProductId = product.Id }] };
        // Wrapping an existing entity starts with IsChanged false.
        var document = new DocumentModel(entity);
        Assert.False(document.IsChanged);
        Assert.Equal(product.Id, document.DocumentLines.Single().Product!.Id);

        var line = new DocumentLineModel { Product = new ProductModel(product) };
        line.DocumentLineAllocations.Add(new DocumentLineAllocationModel { Product = line.Product, Quantity = 4 });
        line.DocumentLineAllocations.Add(new DocumentLineAllocationModel { Product = line.Product, Quantity = 2.5m });
        // The line quantity becomes the sum of its allocations, 4 + 2.5 = 6.5, which is checked on
        // the entity below.
        line.RecalculateQuantity();
        // Adding the line model appends its entity to entity.DocumentLines, which then holds two
        // lines.
        document.DocumentLines.Add(line);

        Assert.True(document.IsChanged);
        Assert.Equal(2, entity.DocumentLines.Count);
        Assert.Equal((6.5m, product.Id), (entity.DocumentLines[1].Quantity, entity.DocumentLines[1].ProductId));
        Assert.Equal(new[] { 4m, 2.5m }, entity.DocumentLines[1].DocumentLineAllocations.Select(a => a.Quantity));

        // Removing the first model removes the first entity too, leaving the new line's entity as
        // the same instance.
        document.DocumentLines.RemoveAt(0);
        Assert.Same(line.GetEntity(), Assert.Single(entity.DocumentLines));
    }

    [Fact]
    public void LineAndAllocationChangesAreRaisedWhenTheDocumentIsAlreadyChanged()
    {
        var allocation = new DocumentLineAllocation { Quantity = 4 };
        // IsChanged is set before the handler is attached, and each edit below must still raise
        // DocumentLines.
        var document = new DocumentModel(new Document { DocumentLines = [new DocumentLine { LineNumber = 1, DocumentLineAllocations = [allocation] }] }) { IsChanged = true };
        var raised = new List<string?>();
        document.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

        document.DocumentLines.Add(new DocumentLineModel());
        Assert.Contains(nameof(DocumentModel.DocumentLines), raised);

        raised.Clear();
        // An allocation quantity edit two levels down is raised on the document as DocumentLines.
        document.DocumentLines[0].DocumentLineAllocations.Single().Quantity = 6;
        Assert.Contains(nameof(DocumentModel.DocumentLines), raised);

        raised.Clear();
        document.DocumentLines[0].DocumentLineAllocations.Clear();
        Assert.Contains(nameof(DocumentModel.DocumentLines), raised);
        // Clearing the allocation models also empties the entity's allocation list.
        Assert.Empty(document.GetEntity().DocumentLines[0].DocumentLineAllocations);
    }

    /// <summary>
    /// Baseline that passes: a date, type, open status and series, plus one line of 3 fully covered
    /// by one allocation of 3.
    /// </summary>
    private static Document ValidDocument() => new()
    {
        Date = DateTime.Today,
        DocumentType = new DocumentType { Id = DocumentType.EXId, Code = "EX" },
        DocumentStatus = new DocumentStatus { Id = DocumentStatus.OpenId, Code = "open" },
        Series = new Series { Id = Guid.NewGuid(), Code = "2025" },
        DocumentLines = [new DocumentLine { LineNumber = 1, Quantity = 3, DocumentLineAllocations = [new DocumentLineAllocation { Quantity = 3 }] }],
    };

    [Fact]
    public void DocumentValidatorAcceptsACompleteDocument() =>
        Assert.True(new DocumentValidator().Validate(ValidDocument()).IsValid);

    [Theory]
    [InlineData("date", "Data inválida")]
    [InlineData("type", "Tipo de documento inválido ou vazio")]
    [InlineData("status", "Estado inválido ou vazio")]
    [InlineData("series", "Série inválida ou vazia")]
    [InlineData("quantity", "Linha 1 - Quantidade inválida")]
    [InlineData("allocation", "Linha 1 - Quantidade alocada inválida")]
    public void DocumentValidatorNamesWhatIsMissing(string broken, string reason)
    {
        var document = ValidDocument();
        // Each case breaks one field and leaves the rest valid, so the expected message is the
        // only failure.
        switch (broken)
        {
            case "date": document.Date = default; break;
            case "type": document.DocumentType = null!; break;
            case "status": document.DocumentStatus = null!; break;
            case "series": document.Series = null!; break;
            // Line messages start with Linha and the line number, which is 1 here.
            case "quantity": document.DocumentLines[0].Quantity = -1; break;
            case "allocation": document.DocumentLines[0].DocumentLineAllocations[0].Quantity = -1; break;
        }

        Assert.Equal(ValidationResult.Fail(reason), new DocumentValidator().Validate(document));
    }

    [Theory]
    [InlineData("(00)356012345000000017", "356012345000000017", null, null)]
    [InlineData("]C10105601234567892\u001D10L123\u001D3706", null, "05601234567892", null)]
    [InlineData("(02)05601234567892(37)12(10)L1", null, null, "05601234567892")]
    public void Gs1DataReadsTheApplicationIdentifiers(string barcode, string? sscc, string? gtin, string? tradeItemGtin)
    {
        var data = Gs1Data.Parse(barcode);
        Assert.NotNull(data);
        Assert.Equal((sscc, gtin, tradeItemGtin), (data.Sscc, data.Gtin, data.TradeItemGtin));
    }

    /// <summary>
    /// A bare EAN-13, an AI 01 with only three digits and an empty string all parse to null.
    /// </summary>
    [Theory]
    [InlineData("5601234567892")]
    [InlineData("(01)123")]
    [InlineData("")]
    public void Gs1DataIsNullForOtherCodes(string barcode) =>
        Assert.Null(Gs1Data.Parse(barcode));

    [Fact]
    public async Task BarcodeProcessorFindsProductsAndPallets()
    {
        // The product can be found by its own Barcode, by its GTIN or by its packaging's GTIN.
        var eggs = new Product { Id = Guid.NewGuid(), Barcode = "OVOS-M", GTIN = "5601234567892", ProductPackagings = [new ProductPackaging { GTIN = "15601234567899" }] };
        var pallet = new HandlingUnit { Id = Guid.NewGuid(), HandlingUnitIdentifier = "356012345000000017" };
        var products = Fake<IProductService>.With(("GetAllAsync", _ => Task.FromResult(new List<Product> { eggs })));
        // Only the pallet's exact SSCC finds it; anything else gives null.
        var handlingUnits = Fake<IHandlingUnitService>.With(("FindByLabelCodeAsync", a => Task.FromResult((string)a[0]! == pallet.HandlingUnitIdentifier ? pallet : null)));
        // Stock exists only for the pallet's id, and it holds a separate Product that shares only
        // the Id of eggs.
        var inventory = Fake<IInventoryService>.With(("GetStockLevelsAsync", a => Task.FromResult(((InventoryFilter)a[0]!).HandlingUnitId == pallet.Id
            ? new List<StockLevel> { new() { Product = new Product { Id = eggs.Id }, HandlingUnit = pallet, Quantity = 40 } }
            : new List<StockLevel>())));
        var processor = new BarcodeProcessor(products, handlingUnits, inventory);
        await processor.InitializeAsync();

        var byBarcode = await processor.ProcessOutgoing("OVOS-M");
        Assert.Equal((BarcodeType.Product, eggs), (byBarcode.BarcodeType, byBarcode.Product));

        var byPallet = await processor.ProcessOutgoing("(00)356012345000000017");
        // The pallet result carries a product equal to eggs, although its stock level held a
        // different Product object with the same Id.
        Assert.Equal((BarcodeType.HandlingUnit, pallet, eggs), (byPallet.BarcodeType, byPallet.HandlingUnit, byPallet.Product));

        var byPackagingGtin = await processor.ProcessOutgoing("(01)15601234567899(10)L1");
        // A packaging GTIN leaves the type Unknown but still fills Gs1Data and the product.
        Assert.Equal((BarcodeType.Unknown, "15601234567899", eggs), (byPackagingGtin.BarcodeType, byPackagingGtin.Gs1Data?.Gtin, byPackagingGtin.Product));

        var unknown = await processor.ProcessOutgoing("XYZ");
        // A code that matches nothing has neither GS1 data nor a product.
        Assert.Equal((BarcodeType.Unknown, null, null), (unknown.BarcodeType, unknown.Gs1Data, unknown.Product));
    }
}
