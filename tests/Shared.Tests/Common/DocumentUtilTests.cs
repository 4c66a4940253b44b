/*
 * Exercises DocumentUtil with a fake document service and with reflection. For unsent orders,
 * GetAllAsync returns the orders for an EC filter and the exports for any other filter. Export
 * lines point back at order lines through OriginDocumentLineId. Include lists are checked by
 * walking each dotted path over Document's properties, and AdjustTime is compared with the clock.
 */
using System.Collections;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Interfaces;
using Shared.Util;

namespace Shared.Tests.Common;

// Document helpers: includes per document type, AdjustTime, unsent customer orders.
public class DocumentUtilTests
{
    private static readonly Guid SystemX = Guid.NewGuid(), SystemY = Guid.NewGuid();
    private static readonly ProductType PackagedEgg = new() { Code = "packagedegg" }, RawEgg = new() { Code = "rawegg" };

    /// <summary>
    /// A line whose product has the given type and egg production system.
    /// </summary>
    private static DocumentLine Line(decimal quantity, ProductType type, Guid? system, Guid? originLineId = null) => new()
    {
        Id = Guid.NewGuid(), Quantity = quantity, OriginDocumentLineId = originLineId,
        Product = new Product { ProductType = type, EggProductionSystemId = system },
    };

    private static Document Doc(params DocumentLine[] lines)
    {
        // Each line gets the new document's id as its DocumentId.
        var doc = new Document { Id = Guid.NewGuid(), DocumentLines = [.. lines] };
        foreach (var line in lines) line.DocumentId = doc.Id;
        return doc;
    }

    [Fact]
    public async Task UnsentCustomerOrdersSubtractWhatWasShipped()
    {
        DocumentLine partly = Line(10, PackagedEgg, SystemX), shipped = Line(3, PackagedEgg, SystemX);
        // Against SystemX, partly is 10 with 4 exported, so 6 remain. shipped is 3 with 3
        // exported, so fullyShipped drops out. otherSystem has only SystemY lines, and
        // notYetShipped has no export.
        Document partlyShipped = Doc(partly, Line(5, PackagedEgg, SystemY), Line(2, RawEgg, SystemX)),
            fullyShipped = Doc(shipped),
            otherSystem = Doc(Line(7, PackagedEgg, SystemY)),
            notYetShipped = Doc(Line(4, PackagedEgg, SystemX));
        List<Document> orders = [partlyShipped, fullyShipped, otherSystem, notYetShipped],
            exports = [Doc(Line(4, PackagedEgg, SystemX, partly.Id), Line(3, PackagedEgg, SystemX, shipped.Id))];
        var filters = new List<DocumentFilter>();
        var service = Fake<IDocumentService>.With(("GetAllAsync", a =>
        {
            var filter = (DocumentFilter)a[0]!;
            filters.Add(filter);
            return Task.FromResult(filter.DocumentTypeId == DocumentType.ECId ? orders : exports);
        }));
        var from = new DateTime(2025, 3, 1);

        var result = await DocumentUtil.GetUnsentCustomerOrders(service, from, new EggProductionSystem { Id = SystemX });

        Assert.Equal(new[] { partlyShipped, notYetShipped }, result);
        // The remaining quantity is written into the order line itself.
        Assert.Equal(6, partly.Quantity);
        // The order of queries matters: confirmed EC orders from the given date come first, then
        // finished EX documents with no date limit.
        Assert.Collection(filters,
            f => Assert.Equal((DocumentType.ECId, DocumentStatus.ConfirmedId, (DateTime?)from), (f.DocumentTypeId, Assert.Single(f.DocumentStatusIds!), f.MinPromisedDeliveryDate)),
            f => Assert.Equal((DocumentType.EXId, DocumentStatus.FinishedId, (DateTime?)null), (f.DocumentTypeId, Assert.Single(f.DocumentStatusIds!), f.MinPromisedDeliveryDate)));
    }

    [Fact]
    public async Task UnsentCustomerOrdersOfAllSystemsSubtractEveryShipment()
    {
        DocumentLine twiceShipped = Line(10, PackagedEgg, SystemX);
        Document shippedInTwo = Doc(twiceShipped), open = Doc(Line(5, PackagedEgg, SystemY));
        // Two exports of 4 and 6 cover all 10, so that order drops even though each export alone
        // falls short. With no system given, the SystemY order stays.
        List<Document> exports = [Doc(Line(4, PackagedEgg, SystemX, twiceShipped.Id)), Doc(Line(6, PackagedEgg, SystemX, twiceShipped.Id))];
        var service = Fake<IDocumentService>.With(("GetAllAsync", a =>
            Task.FromResult(((DocumentFilter)a[0]!).DocumentTypeId == DocumentType.ECId ? new List<Document> { shippedInTwo, open } : exports)));

        var result = await DocumentUtil.GetUnsentCustomerOrders(service, new DateTime(2025, 3, 1));

        Assert.Equal(new[] { open }, result);
    }

    [Theory]
    [InlineData("")]
    [InlineData("EC")]
    [InlineData("RF")]
    [InlineData("EX")]
    [InlineData("OP")]
    [InlineData("LP")]
    [InlineData("RM")]
    [InlineData("MS")]
    [InlineData("GR")]
    [InlineData("GT")]
    public void IncludesOfEachDocumentTypeNameRealPaths(string documentType)
    {
        // The property name is built from the type code, such as DocumentEXIncludes, or
        // DocumentIncludes for the empty case. A missing property gives null and fails the next
        // assert.
        var includes = (string[]?)typeof(DocumentUtil).GetProperty($"Document{documentType}Includes")?.GetValue(null);

        Assert.NotNull(includes);
        Assert.All(includes, path => Assert.True(Resolves(typeof(Document), path), path));
    }

    /// <summary>
    /// Follows each dotted segment as a property, and a generic collection continues with its
    /// element type. So DocumentLines.Product goes through DocumentLine to Product, while string
    /// stays a plain type.
    /// </summary>
    private static bool Resolves(Type type, string path)
    {
        foreach (var name in path.Split('.'))
        {
            var property = type.GetProperty(name);
            if (property == null) return false;
            type = property.PropertyType != typeof(string) && property.PropertyType.IsGenericType && typeof(IEnumerable).IsAssignableFrom(property.PropertyType)
                ? property.PropertyType.GetGenericArguments()[0]
                : property.PropertyType;
        }
        return true;
    }

    [Theory]
    [InlineData(-3, true)] // past day: its end
    [InlineData(2, false)] // future day: its start
    public void AdjustTimeMovesOtherDaysToTheirEndOrStart(int days, bool endOfDay)
    {
        // 10:00 on a day three days back or two days ahead of today.
        var dateTime = DateTime.Today.AddDays(days).AddHours(10);

        // The end of the day is the next midnight minus one tick, that is 23:59:59.9999999.
        var expected = endOfDay ? dateTime.Date.AddDays(1).AddTicks(-1) : dateTime.Date;
        Assert.Equal(expected, DocumentUtil.AdjustTime(dateTime));
    }

    [Fact]
    public void AdjustTimeOfTodayIsNow()
    {
        // Today's date is given the current time, so the result must lie between the two clock
        // reads.
        var before = DateTime.Now;
        var adjusted = DocumentUtil.AdjustTime(DateTime.Today.AddHours(1));
        Assert.InRange(adjusted, before, DateTime.Now);
    }
}
