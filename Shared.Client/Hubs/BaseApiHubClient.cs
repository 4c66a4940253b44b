/*
 * Turns each server-to-client hub call into events on the shared IEntityEventStore, so screens
 * subscribe by event type rather than to the connection. A call about one entity goes through one
 * of the protected helpers, which raise their events one after another, each awaited before the
 * next starts. Bulk calls skip the per-entity events and raise only the counts the server sent.
 * Every public method is virtual, so a terminal's subclass can add to or replace the handling of a
 * single call. Without an override, the two print requests here only return false.
 */
using Shared.Common.Entities;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;

namespace Shared.Client.Hubs;

/// <summary>
/// The API server's calls to this client: each entity event is raised on the <see cref="IEntityEventStore"/> as an
/// <see cref="EntityChangedEvent{TEntity}"/> and an <see cref="EntitiesChangedEvent{TEntity}"/> (a creation also as an
/// <see cref="EntityCreatedEvent{TEntity}"/>, an update also as an <see cref="EntityUpdatedEvent{TEntity}"/>), a count of changes as an <see cref="EntitiesChangedEvent{TEntity}"/>. The print requests answer false unless a client overrides them.
/// </summary>
public abstract class BaseApiHubClient : IApiHubClientAutoGen
{
    /// <summary>
    /// The one store that every helper raises into; all entity types share it, so handlers are told
    /// apart by the event's generic type, e.g. EntityChangedEvent&lt;Carrier&gt; versus
    /// EntityChangedEvent&lt;Driver&gt;.
    /// </summary>
    private readonly IEntityEventStore _entityEventStore;

    protected BaseApiHubClient(IEntityEventStore entityEventStore)
    {
        _entityEventStore = entityEventStore;
    }

    /// <summary>
    /// Every single-entity path starts with this generic change event. Terminal_Connected and
    /// Terminal_Disconnected use it alone, so they reach change handlers but no creation, update or
    /// count handlers.
    /// </summary>
    protected Task EntityChanged<TEntity>(TEntity entity) =>
        _entityEventStore.Raise(new EntityChangedEvent<TEntity>(entity));

    /// <summary>
    /// Raises three events in order; for a new Carrier these are EntityChangedEvent&lt;Carrier&gt;,
    /// then EntityCreatedEvent&lt;Carrier&gt;, then EntitiesChangedEvent&lt;Carrier&gt;(1, 0, 0).
    /// Each Raise is awaited, so an exception from one stops the ones after it.
    /// </summary>
    protected async Task EntityCreated<TEntity>(TEntity entity)
    {
        await EntityChanged(entity);
        await _entityEventStore.Raise(new EntityCreatedEvent<TEntity>(entity));
        // A single creation is reported as counts 1, 0, 0, the same shape a bulk call such as
        // Carriers_Changed sends, so one count handler serves both paths.
        await EntitiesChanged<TEntity>(1, 0, 0);
    }

    /// <summary>
    /// Same order as EntityCreated, with the update event in the middle and counts 0, 1, 0.
    /// </summary>
    protected async Task EntityUpdated<TEntity>(TEntity entity)
    {
        await EntityChanged(entity);
        await _entityEventStore.Raise(new EntityUpdatedEvent<TEntity>(entity));
        await EntitiesChanged<TEntity>(0, 1, 0);
    }

    /// <summary>
    /// No deletion-specific event sits between these two, so a handler that must tell a deletion
    /// apart can only use the counts event, which arrives as 0, 0, 1.
    /// </summary>
    protected async Task EntityDeleted<TEntity>(TEntity entity)
    {
        await EntityChanged(entity);
        await EntitiesChanged<TEntity>(0, 0, 1);
    }

    /// <summary>
    /// The counts reach handlers exactly as given; a bulk change the server reports as (5, 2, 0)
    /// becomes EntitiesChangedEvent(5, 2, 0), with no per-entity events.
    /// </summary>
    protected Task EntitiesChanged<TEntity>(int createdCount, int updatedCount, int deletedCount) =>
        _entityEventStore.Raise(new EntitiesChangedEvent<TEntity>(createdCount, updatedCount, deletedCount));

    /// <summary>
    /// Each X_Created, X_Updated and X_Deleted method forwards to the matching helper, and the
    /// entity type is inferred from the parameter. The method names must match
    /// IApiHubClientAutoGen, because SignalRApiClient registers each of its method names as a hub
    /// handler name.
    /// </summary>
    public virtual Task Carrier_Created(Carrier carrier) => EntityCreated(carrier);

    public virtual Task Carrier_Updated(Carrier carrier) => EntityUpdated(carrier);

    /// <summary>
    /// A bulk call raises only the counts event, so handlers of EntityChangedEvent&lt;Carrier&gt;
    /// hear nothing of these changes.
    /// </summary>
    public virtual Task Carriers_Changed(int createdCount, int updatedCount, int deletedCount) => EntitiesChanged<Carrier>(createdCount, updatedCount, deletedCount);

    public virtual Task Carrier_Deleted(Carrier carrier) => EntityDeleted(carrier);

    /// <summary>
    /// Only an update call exists here for Company, so this class never raises creation or deletion
    /// events of Company.
    /// </summary>
    public virtual Task Company_Updated(Company company) => EntityUpdated(company);

    public virtual Task Customer_Created(Customer customer) => EntityCreated(customer);

    public virtual Task Customer_Updated(Customer customer) => EntityUpdated(customer);

    public virtual Task Customers_Changed(int createdCount, int updatedCount, int deletedCount) => EntitiesChanged<Customer>(createdCount, updatedCount, deletedCount);

    public virtual Task Customer_Deleted(Customer customer) => EntityDeleted(customer);

    public virtual Task Document_Created(Document document) => EntityCreated(document);

    public virtual Task Document_Updated(Document document) => EntityUpdated(document);

    public virtual Task DocumentLease_Created(DocumentLease documentLease) => EntityCreated(documentLease);

    public virtual Task DocumentLease_Updated(DocumentLease documentLease) => EntityUpdated(documentLease);

    public virtual Task DocumentLease_Deleted(DocumentLease documentLease) => EntityDeleted(documentLease);

    public virtual Task Driver_Created(Driver driver) => EntityCreated(driver);

    public virtual Task Driver_Updated(Driver driver) => EntityUpdated(driver);

    public virtual Task Driver_Deleted(Driver driver) => EntityDeleted(driver);

    public virtual Task Drivers_Changed(int createdCount, int updatedCount, int deletedCount) => EntitiesChanged<Driver>(createdCount, updatedCount, deletedCount);

    public virtual Task EggGrader_Created(EggGrader eggGrader) => EntityCreated(eggGrader);

    public virtual Task EggGrader_Updated(EggGrader eggGrader) => EntityUpdated(eggGrader);

    public virtual Task EggGrader_Deleted(EggGrader eggGrader) => EntityDeleted(eggGrader);

    public virtual Task EggGraderProduct_Created(EggGraderProduct eggGraderProduct) => EntityCreated(eggGraderProduct);

    public virtual Task EggGraderProduct_Updated(EggGraderProduct eggGraderProduct) => EntityUpdated(eggGraderProduct);

    public virtual Task EggGraderProduct_Deleted(EggGraderProduct eggGraderProduct) => EntityDeleted(eggGraderProduct);

    public virtual Task EggSize_Created(EggSize eggSize) => EntityCreated(eggSize);

    public virtual Task EggSize_Updated(EggSize eggSize) => EntityUpdated(eggSize);

    public virtual Task EggSize_Deleted(EggSize eggSize) => EntityDeleted(eggSize);

    public virtual Task Employee_Created(Employee employee) => EntityCreated(employee);

    public virtual Task Employee_Updated(Employee employee) => EntityUpdated(employee);

    public virtual Task Employees_Changed(int createdCount, int updatedCount, int deletedCount) => EntitiesChanged<Employee>(createdCount, updatedCount, deletedCount);

    public virtual Task Employee_Deleted(Employee employee) => EntityDeleted(employee);

    public virtual Task Location_Created(Location location) => EntityCreated(location);

    public virtual Task Location_Updated(Location location) => EntityUpdated(location);

    public virtual Task Location_Deleted(Location location) => EntityDeleted(location);

    public virtual Task LocationType_Created(LocationType locationType) => EntityCreated(locationType);

    public virtual Task LocationType_Updated(LocationType locationType) => EntityUpdated(locationType);

    public virtual Task LocationType_Deleted(LocationType locationType) => EntityDeleted(locationType);

    public virtual Task Lot_Created(Lot lot) => EntityCreated(lot);

    public virtual Task Lot_Updated(Lot lot) => EntityUpdated(lot);

    public virtual Task Lot_Deleted(Lot lot) => EntityDeleted(lot);

    public virtual Task HandlingUnit_Created(HandlingUnit handlingUnit) => EntityCreated(handlingUnit);

    public virtual Task HandlingUnit_Updated(HandlingUnit handlingUnit) => EntityUpdated(handlingUnit);

    public virtual Task HandlingUnitType_Created(HandlingUnitType handlingUnitType) => EntityCreated(handlingUnitType);

    public virtual Task HandlingUnitType_Updated(HandlingUnitType handlingUnitType) => EntityUpdated(handlingUnitType);

    public virtual Task HandlingUnitType_Deleted(HandlingUnitType handlingUnitType) => EntityDeleted(handlingUnitType);

    public virtual Task PackSpec_Created(PackSpec packSpec) => EntityCreated(packSpec);

    public virtual Task PackSpec_Updated(PackSpec packSpec) => EntityUpdated(packSpec);

    public virtual Task PackSpec_Deleted(PackSpec packSpec) => EntityDeleted(packSpec);

    public virtual Task Product_Created(Product product) => EntityCreated(product);

    public virtual Task Product_Updated(Product product) => EntityUpdated(product);

    public virtual Task Product_Deleted(Product product) => EntityDeleted(product);

    public virtual Task Products_Changed(int createdCount, int updatedCount, int deletedCount) => EntitiesChanged<Product>(createdCount, updatedCount, deletedCount);

    public virtual Task ProductHandlingUnitTypeMapping_Created(ProductHandlingUnitTypeMapping productHandlingUnitTypeMapping) => EntityCreated(productHandlingUnitTypeMapping);

    public virtual Task ProductHandlingUnitTypeMapping_Updated(ProductHandlingUnitTypeMapping productHandlingUnitTypeMapping) => EntityUpdated(productHandlingUnitTypeMapping);

    public virtual Task ProductHandlingUnitTypeMapping_Deleted(ProductHandlingUnitTypeMapping productHandlingUnitTypeMapping) => EntityDeleted(productHandlingUnitTypeMapping);

    public virtual Task ProductPackagingType_Created(ProductPackagingType productPackagingType) => EntityCreated(productPackagingType);

    public virtual Task ProductPackagingType_Updated(ProductPackagingType productPackagingType) => EntityUpdated(productPackagingType);

    public virtual Task ProductPackagingType_Deleted(ProductPackagingType productPackagingType) => EntityDeleted(productPackagingType);

    public virtual Task ProductionRun_Created(ProductionRun productionRun) => EntityCreated(productionRun);

    public virtual Task ProductionRun_Updated(ProductionRun productionRun) => EntityUpdated(productionRun);

    public virtual Task ProductionRun_Deleted(ProductionRun productionRun) => EntityDeleted(productionRun);

    /// <summary>
    /// Unlike the other bulk calls, this name is singular. It raises
    /// EntitiesChangedEvent&lt;ProductionRun&gt; all the same, and the server calls it by exactly
    /// this name.
    /// </summary>
    public virtual Task ProductionRun_Changed(int createdCount, int updatedCount, int deletedCount) => EntitiesChanged<ProductionRun>(createdCount, updatedCount, deletedCount);

    public virtual Task ReportFile_Created(ReportFile reportFile) => EntityCreated(reportFile);

    public virtual Task ReportFile_Updated(ReportFile reportFile) => EntityUpdated(reportFile);

    public virtual Task ReportFile_Deleted(ReportFile reportFile) => EntityDeleted(reportFile);

    public virtual Task Series_Created(Series series) => EntityCreated(series);

    public virtual Task Series_Updated(Series series) => EntityUpdated(series);

    public virtual Task Series_Deleted(Series series) => EntityDeleted(series);

    public virtual Task Supplier_Created(Supplier supplier) => EntityCreated(supplier);

    public virtual Task Supplier_Updated(Supplier supplier) => EntityUpdated(supplier);

    public virtual Task Supplier_Deleted(Supplier supplier) => EntityDeleted(supplier);

    public virtual Task Suppliers_Changed(int createdCount, int updatedCount, int deletedCount) => EntitiesChanged<Supplier>(createdCount, updatedCount, deletedCount);

    public virtual Task Terminal_Created(Terminal terminal) => EntityCreated(terminal);

    public virtual Task Terminal_Updated(Terminal terminal) => EntityUpdated(terminal);

    public virtual Task Terminal_Deleted(Terminal terminal) => EntityDeleted(terminal);

    public virtual Task TerminalTemplate_Created(TerminalTemplate terminalTemplate) => EntityCreated(terminalTemplate);

    public virtual Task TerminalTemplate_Updated(TerminalTemplate terminalTemplate) => EntityUpdated(terminalTemplate);

    public virtual Task TerminalTemplate_Deleted(TerminalTemplate terminalTemplate) => EntityDeleted(terminalTemplate);

    /// <summary>
    /// Returns false without printing. SignalRApiClient registers this method and
    /// Terminal_PrintDocumentAsync as client results, so the server receives the bool. A terminal
    /// that prints has to override both.
    /// </summary>
    public virtual Task<bool> Terminal_PrintPalletLabelsAsync(Guid documentId, string printer, string reportId, int numCopies, List<string>? handlingUnitIdentifiers = null) => Task.FromResult(false);

    public virtual Task<bool> Terminal_PrintDocumentAsync(Guid documentId, string printer, string reportId, int numCopies) => Task.FromResult(false);

    /// <summary>
    /// Connection and disconnection raise only EntityChangedEvent&lt;Terminal&gt;, with no count
    /// event, so count handlers do not hear of them.
    /// </summary>
    public virtual Task Terminal_Connected(Terminal terminal) => EntityChanged(terminal);

    public virtual Task Terminal_Disconnected(Terminal terminal) => EntityChanged(terminal);

    public virtual Task TradeLot_Created(TradeLot tradeLot) => EntityCreated(tradeLot);

    public virtual Task TradeLot_Updated(TradeLot tradeLot) => EntityUpdated(tradeLot);

    public virtual Task TradeLot_Deleted(TradeLot tradeLot) => EntityDeleted(tradeLot);

    public virtual Task UOM_Created(UOM uom) => EntityCreated(uom);

    public virtual Task UOM_Updated(UOM uom) => EntityUpdated(uom);

    public virtual Task UOM_Deleted(UOM uom) => EntityDeleted(uom);

    public virtual Task User_Created(User user) => EntityCreated(user);

    public virtual Task User_Updated(User user) => EntityUpdated(user);

    public virtual Task User_Deleted(User user) => EntityDeleted(user);

    public virtual Task Vehicle_Created(Vehicle vehicle) => EntityCreated(vehicle);

    public virtual Task Vehicle_Updated(Vehicle vehicle) => EntityUpdated(vehicle);

    public virtual Task Vehicle_Deleted(Vehicle vehicle) => EntityDeleted(vehicle);

    public virtual Task Vehicles_Changed(int createdCount, int updatedCount, int deletedCount) => EntitiesChanged<Vehicle>(createdCount, updatedCount, deletedCount);
}
