/*
 * Declares the notifications a hub client receives when shared entities change. Most entity types
 * get _Created, _Updated and _Deleted methods that carry the affected entity. Some also get a
 * _Changed method that carries only created, updated and deleted counts. Every member returns a
 * Task, so a sender can await each call. The print methods are the only ones that return a value
 * (Task<bool>), and Terminal_Connected and Terminal_Disconnected report terminal presence rather
 * than data edits.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces;
public interface IApiHubClientAutoGen {
	Task Carrier_Created(Carrier carrier);

	Task Carrier_Updated(Carrier carrier);

	/// <summary>
	/// Batch summary with counts only, so a receiver that needs the affected carriers has to get
	/// them some other way.
	/// </summary>
	Task Carriers_Changed(int createdCount, int updatedCount, int deletedCount);

	Task Carrier_Deleted(Carrier carrier);

	/// <summary>
	/// Company has only an update notification here, with no create or delete counterpart.
	/// </summary>
	Task Company_Updated(Company company);

	Task Customer_Created(Customer customer);

	Task Customer_Updated(Customer customer);

	Task Customers_Changed(int createdCount, int updatedCount, int deletedCount);

	Task Customer_Deleted(Customer customer);

	/// <summary>
	/// Documents get create and update notifications but no delete.
	/// </summary>
	Task Document_Created(Document document);

	Task Document_Updated(Document document);

	/// <summary>
	/// Covers the whole lease lifecycle: create, update and delete.
	/// </summary>
	Task DocumentLease_Created(DocumentLease documentLease);

	Task DocumentLease_Updated(DocumentLease documentLease);

	Task DocumentLease_Deleted(DocumentLease documentLease);

	Task Driver_Created(Driver driver);

	Task Driver_Updated(Driver driver);

	Task Driver_Deleted(Driver driver);

	Task Drivers_Changed(int createdCount, int updatedCount, int deletedCount);

	Task EggGrader_Created(EggGrader eggGrader);

	Task EggGrader_Updated(EggGrader eggGrader);

	Task EggGrader_Deleted(EggGrader eggGrader);

	Task EggGraderProduct_Created(EggGraderProduct eggGraderProduct);

	Task EggGraderProduct_Updated(EggGraderProduct eggGraderProduct);

	Task EggGraderProduct_Deleted(EggGraderProduct eggGraderProduct);

	Task EggSize_Created(EggSize eggSize);

	Task EggSize_Updated(EggSize eggSize);

	Task EggSize_Deleted(EggSize eggSize);

	Task Employee_Created(Employee employee);

	Task Employee_Updated(Employee employee);

	Task Employees_Changed(int createdCount, int updatedCount, int deletedCount);

	Task Employee_Deleted(Employee employee);

	Task Location_Created(Location location);

	Task Location_Updated(Location location);

	Task Location_Deleted(Location location);

	Task LocationType_Created(LocationType locationType);

	Task LocationType_Updated(LocationType locationType);

	Task LocationType_Deleted(LocationType locationType);

	Task Lot_Created(Lot lot);

	Task Lot_Updated(Lot lot);

	Task Lot_Deleted(Lot lot);

	/// <summary>
	/// Handling units have create and update notifications but no delete.
	/// </summary>
	Task HandlingUnit_Created(HandlingUnit handlingUnit);

	Task HandlingUnit_Updated(HandlingUnit handlingUnit);

	Task HandlingUnitType_Created(HandlingUnitType handlingUnitType);

	Task HandlingUnitType_Updated(HandlingUnitType handlingUnitType);

	Task HandlingUnitType_Deleted(HandlingUnitType handlingUnitType);

	Task PackSpec_Created(PackSpec packSpec);

	Task PackSpec_Updated(PackSpec packSpec);

	Task PackSpec_Deleted(PackSpec packSpec);

	Task Product_Created(Product product);

	Task Product_Updated(Product product);

	Task Product_Deleted(Product product);

	Task Products_Changed(int createdCount, int updatedCount, int deletedCount);

	Task ProductHandlingUnitTypeMapping_Created(ProductHandlingUnitTypeMapping productHandlingUnitTypeMapping);

	Task ProductHandlingUnitTypeMapping_Updated(ProductHandlingUnitTypeMapping productHandlingUnitTypeMapping);

	Task ProductHandlingUnitTypeMapping_Deleted(ProductHandlingUnitTypeMapping productHandlingUnitTypeMapping);

	Task ProductPackagingType_Created(ProductPackagingType productPackagingType);

	Task ProductPackagingType_Updated(ProductPackagingType productPackagingType);

	Task ProductPackagingType_Deleted(ProductPackagingType productPackagingType);

	Task ProductionRun_Created(ProductionRun productionRun);

	Task ProductionRun_Updated(ProductionRun productionRun);

	Task ProductionRun_Deleted(ProductionRun productionRun);

	/// <summary>
	/// Spelled in the singular, unlike Carriers_Changed and the other plural _Changed members, so a
	/// receiver that matches by method name must use this exact form.
	/// </summary>
	Task ProductionRun_Changed(int createdCount, int updatedCount, int deletedCount);

	Task ReportFile_Created(ReportFile reportFile);

	Task ReportFile_Updated(ReportFile reportFile);

	Task ReportFile_Deleted(ReportFile reportFile);

	Task Series_Created(Series series);

	Task Series_Updated(Series series);

	Task Series_Deleted(Series series);

	Task Supplier_Created(Supplier supplier);

	Task Supplier_Updated(Supplier supplier);

	Task Supplier_Deleted(Supplier supplier);

	Task Suppliers_Changed(int createdCount, int updatedCount, int deletedCount);

	Task Terminal_Created(Terminal terminal);

	Task Terminal_Updated(Terminal terminal);

	Task Terminal_Deleted(Terminal terminal);

	Task TerminalTemplate_Created(TerminalTemplate terminalTemplate);

	Task TerminalTemplate_Updated(TerminalTemplate terminalTemplate);

	Task TerminalTemplate_Deleted(TerminalTemplate terminalTemplate);

	/// <summary>
	/// Returns a bool to the caller instead of a plain Task, and handlingUnitIdentifiers defaults
	/// to null when omitted.
	/// </summary>
	Task<bool> Terminal_PrintPalletLabelsAsync(Guid documentId, string printer, string reportId, int numCopies, List<string>? handlingUnitIdentifiers = null);

	/// <summary>
	/// Same shape as Terminal_PrintPalletLabelsAsync, without the handling-unit list.
	/// </summary>
	Task<bool> Terminal_PrintDocumentAsync(Guid documentId, string printer, string reportId, int numCopies);

	/// <summary>
	/// Reports terminal presence rather than a data change, and pairs with Terminal_Disconnected.
	/// </summary>
	Task Terminal_Connected(Terminal terminal);

	Task Terminal_Disconnected(Terminal terminal);

	Task TradeLot_Created(TradeLot tradeLot);

	Task TradeLot_Updated(TradeLot tradeLot);

	Task TradeLot_Deleted(TradeLot tradeLot);

	Task UOM_Created(UOM uom);

	Task UOM_Updated(UOM uom);

	Task UOM_Deleted(UOM uom);

	Task User_Created(User user);

	Task User_Updated(User user);

	Task User_Deleted(User user);

	Task Vehicle_Created(Vehicle vehicle);

	Task Vehicle_Updated(Vehicle vehicle);

	Task Vehicle_Deleted(Vehicle vehicle);

	Task Vehicles_Changed(int createdCount, int updatedCount, int deletedCount);
}
