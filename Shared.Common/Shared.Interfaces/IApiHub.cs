/*
 * Declares the asynchronous operations a client can call for the server cache, server releases,
 * connected terminals, sign-in, reference data, documents and their leases, stock, production
 * runs, printing, report files and number sequences, grouped in regions by entity. Most entity
 * groups share one shape: lookups by id or code return a nullable entity; GetAll takes an optional
 * includes array and an includeDeleted flag; GetUpdatedSince takes a DateTime cut-off; paginated
 * queries take a page number, a page size and optional search text; and GetFirst, GetLast, GetNext
 * and GetPrevious walk records in the order set by a list of order criteria. Writes come as Add,
 * Update and Delete, as a single Save, or as a SaveMany or SyncMany batch. The interface holds no
 * state. Only the lease and production-run members imply a sequence of calls: a lease is renewed
 * or released by passing a DocumentLease object back in, and the production-run steps name a run
 * by id together with one of its children.
 */
using NuGet.Versioning;
using static Shared.Common.Diagnostics.PerfTrace;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.ValueObjects;
using Shared.Common;

namespace Shared.Interfaces
{
    /// <summary>
    /// Every member returns Task or Task&lt;T&gt;, and none takes a CancellationToken, so callers
    /// await each call and cannot cancel it through this contract. Any type that implements the
    /// interface must supply every member, so adding a signature here forces a change in every
    /// implementation.
    /// </summary>
    public interface IApiHub
    {
        #region Cache

        /// <summary>
        /// Returns a plain Task with no payload, so the caller learns the outcome only from whether
        /// the task completes or faults.
        /// </summary>
        Task Cache_ClearServerCacheAsync();

        #endregion

        #region Release

        /// <summary>
        /// SemanticVersion comes from NuGet.Versioning. The result is nullable, so callers must
        /// check for null before they compare it or show it.
        /// </summary>
        Task<SemanticVersion?> Release_GetServerVersionAsync();

        /// <summary>
        /// Returns the same nullable SemanticVersion type that Release_ApplyServerUpdateAsync takes
        /// as non-nullable input. A null from this call has to be filtered out before the value can
        /// be passed on; for example, a returned 2.1.0 can go straight into the apply call.
        /// </summary>
        Task<SemanticVersion?> Release_CheckForServerUpdatesAsync();

        /// <summary>
        /// Reports the outcome only as a bool and returns no version, so a caller that wants to
        /// confirm the new version has to call Release_GetServerVersionAsync afterwards.
        /// </summary>
        Task<bool> Release_ApplyServerUpdateAsync(SemanticVersion version);

        #endregion

        #region Hub

        /// <summary>
        /// The ids are Guids, the same type as the terminalId parameters of
        /// DocumentLease_AcquireAsync and the Terminal print calls, so a listed id can be passed
        /// straight to them.
        /// </summary>
        Task<List<Guid>> Hub_GetConnectedTerminalIdsAsync();

        #endregion

        #region Auth
        /// <summary>
        /// The result type is not nullable, so a failed sign-in is carried inside the
        /// AuthLoginResult and does not show up as a null.
        /// </summary>
        Task<AuthLoginResult> Auth_Login(string username, string password);
        /// <summary>
        /// The PIN string is the only input, with no username, so the PIN alone has to pick out the
        /// account. The User region's PIN lookup and PIN existence check take the same kind of
        /// string.
        /// </summary>
        Task<AuthLoginResult> Auth_LoginWithPinCode(string pinCode);

        #endregion

        #region Address

        /// <summary>
        /// The includes array is optional and defaults to null. includeDeleted defaults to false;
        /// by the convention described on Document_GetLastUpdatedAtAsync, a call with no arguments
        /// asks only for rows that are not marked deleted.
        /// </summary>
        Task<List<Address>> Address_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region ActivityStatus

        /// <summary>
        /// This region has only a list read, so activity statuses cannot be written through this
        /// interface.
        /// </summary>
        Task<List<ActivityStatus>> ActivityStatus_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region BOM

        /// <summary>
        /// Find methods take no includeDeleted flag, unlike the GetAll methods in the same region.
        /// </summary>
        Task<BOM?> BOM_FindByIdAsync(Guid id, string[]? includes = null);

        /// <summary>
        /// Has no filter parameter, so any narrowing beyond deleted rows has to be done by the
        /// caller on the returned list.
        /// </summary>
        Task<List<BOM>> BOM_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        /// <summary>
        /// Returns a list because the signature allows several BOMs for one product; an empty list
        /// and a list with one entry are both valid results.
        /// </summary>
        Task<List<BOM>> BOM_GetByProductIdAsync(Guid productId, string[]? includes = null);

        /// <summary>
        /// Both Add and Update return a nullable BOM, while many other regions return a
        /// non-nullable entity from their writes, so callers of BOM writes must check for null.
        /// </summary>
        Task<BOM?> BOM_AddAsync(BOM bom);

        Task<BOM?> BOM_UpdateAsync(BOM bom);

        /// <summary>
        /// Takes the whole BOM object, not just its id, and reports the outcome only as a bool.
        /// </summary>
        Task<bool> BOM_DeleteAsync(BOM bom);

        #endregion

        #region Carrier

        /// <summary>
        /// The Carrier region has the full set of members seen across this interface: id, code and
        /// VAT lookups, incremental and filtered lists, two kinds of paging, ordered navigation,
        /// single writes and a batch save. The Customer region matches it member for member.
        /// </summary>
        Task<Carrier?> Carrier_FindByIdAsync(Guid id, string[]? includes = null);

        Task<Carrier?> Carrier_FindByCodeAsync(string code, string[]? includes = null);

        /// <summary>
        /// The VAT number is a plain string with no country parameter beside it, so any country
        /// prefix has to be part of the string itself.
        /// </summary>
        Task<Carrier?> Carrier_FindByVatNumberAsync(string vatNumber, string[]? includes = null);

        /// <summary>
        /// The cut-off is a DateTime and has no default. includes and includeDeleted follow the
        /// same defaults as GetAll.
        /// </summary>
        Task<List<Carrier>> Carrier_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        /// <summary>
        /// Because the filter comes first, a caller who wants only includes must use a named
        /// argument (includes: ...). A positional null binds to the filter.
        /// </summary>
        Task<List<Carrier>> Carrier_GetAllAsync(CarrierFilter? filter = null, string[]? includes = null, bool includeDeleted = false);

        /// <summary>
        /// Paginated queries take no includeDeleted flag. The filter sits after search, so it is
        /// usually passed by name as well.
        /// </summary>
        Task<PaginatedResult<Carrier>> Carrier_GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, CarrierFilter? filter = null, string[]? includes = null);

        /// <summary>
        /// Replaces the CarrierFilter with a list of non-generic SerializableOrderCriterion, while
        /// the navigation members take the generic OrderCriterion&lt;Carrier&gt;. A caller moving
        /// between paging and navigation has to build the criteria in the form each signature asks
        /// for.
        /// </summary>
        Task<PaginatedResult<Carrier>> Carrier_GetPaginated2Async(int pageNumber, int pageSize, string? search = null, List<SerializableOrderCriterion>? orderCriteria = null, string[]? includes = null);

        /// <summary>
        /// Both orderCriteria and includes can be null. The interface leaves the ordering to the
        /// implementation when no criteria are given.
        /// </summary>
        Task<Carrier?> Carrier_GetFirstAsync(List<OrderCriterion<Carrier>>? orderCriteria = null, string[]? includes = null);

        Task<Carrier?> Carrier_GetLastAsync(List<OrderCriterion<Carrier>>? orderCriteria = null, string[]? includes = null);

        /// <summary>
        /// currentId names the record to step from. Passing the same criteria to GetFirst, GetNext,
        /// GetPrevious and GetLast keeps the caller in one sequence; if the criteria change between
        /// calls, the next record is taken from a different ordering.
        /// </summary>
        Task<Carrier?> Carrier_GetNextAsync(Guid currentId, List<OrderCriterion<Carrier>>? orderCriteria = null, string[]? includes = null);

        Task<Carrier?> Carrier_GetPreviousAsync(Guid currentId, List<OrderCriterion<Carrier>>? orderCriteria = null, string[]? includes = null);

        /// <summary>
        /// Add and Update return a non-nullable Carrier, so callers carry on with the returned
        /// instance and do not get a flag or a null.
        /// </summary>
        Task<Carrier> Carrier_AddAsync(Carrier carrier);

        Task<Carrier> Carrier_UpdateAsync(Carrier carrier);

        /// <summary>
        /// Delete takes the full entity and returns only a bool.
        /// </summary>
        Task<bool> Carrier_DeleteAsync(Carrier carrier);

        /// <summary>
        /// One SaveManyResult covers the whole list, not one result per carrier.
        /// </summary>
        Task<SaveManyResult> Carrier_SaveManyAsync(List<Carrier> carriers);

        #endregion

        #region Company

        /// <summary>
        /// Takes no id, so the service exposes a single company record; the result is nullable.
        /// </summary>
        Task<Company?> Company_GetAsync();

        /// <summary>
        /// Returns a nullable Company, unlike the non-nullable returns of the Carrier writes.
        /// </summary>
        Task<Company?> Company_UpdateAsync(Company company);

        #endregion

        #region Country

        /// <summary>
        /// Looks up by a two-letter ISO 3166 code passed as a string; the result is nullable.
        /// </summary>
        Task<Country?> Country_FindByIso2Async(string iso2, string[]? includes = null);

        Task<List<Country>> Country_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region Customer

        /// <summary>
        /// The signatures match the Carrier region one for one and differ only in the entity type
        /// and the CustomerFilter, so a change to the shape of one region usually needs the same
        /// change in the other.
        /// </summary>
        Task<Customer?> Customer_FindByIdAsync(Guid id, string[]? includes = null);

        Task<Customer?> Customer_FindByCodeAsync(string code, string[]? includes = null);

        Task<Customer?> Customer_FindByVatNumberAsync(string vatNumber, string[]? includes = null);

        Task<List<Customer>> Customer_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        Task<List<Customer>> Customer_GetAllAsync(CustomerFilter? filter = null, string[]? includes = null, bool includeDeleted = false);

        /// <summary>
        /// Customer paging with a filter takes CustomerFilter in the same position as CarrierFilter
        /// in the Carrier region.
        /// </summary>
        Task<PaginatedResult<Customer>> Customer_GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, CustomerFilter? filter = null, string[]? includes = null);

        /// <summary>
        /// As in the Carrier region, this variant takes non-generic SerializableOrderCriterion and
        /// no filter.
        /// </summary>
        Task<PaginatedResult<Customer>> Customer_GetPaginated2Async(int pageNumber, int pageSize, string? search = null, List<SerializableOrderCriterion>? orderCriteria = null, string[]? includes = null);

        Task<Customer?> Customer_GetFirstAsync(List<OrderCriterion<Customer>>? orderCriteria = null, string[]? includes = null);

        Task<Customer?> Customer_GetLastAsync(List<OrderCriterion<Customer>>? orderCriteria = null, string[]? includes = null);

        Task<Customer?> Customer_GetNextAsync(Guid currentId, List<OrderCriterion<Customer>>? orderCriteria = null, string[]? includes = null);

        Task<Customer?> Customer_GetPreviousAsync(Guid currentId, List<OrderCriterion<Customer>>? orderCriteria = null, string[]? includes = null);

        Task<Customer> Customer_AddAsync(Customer customer);

        Task<Customer> Customer_UpdateAsync(Customer customer);

        Task<bool> Customer_DeleteAsync(Customer customer);

        /// <summary>
        /// Returns one SaveManyResult for the whole list of customers.
        /// </summary>
        Task<SaveManyResult> Customer_SaveManyAsync(List<Customer> customers);

        #endregion
        #region Diagnostics

        /// <summary>
        /// PerfTraceResult can be named without a prefix because of the using static import of
        /// PerfTrace at the top of the file. The call returns a plain Task with no payload.
        /// </summary>
        Task Diagnostics_LogPerfTraceAsync(PerfTraceResult perfTraceResult);

        #endregion

        #region DocumentLease

        /// <summary>
        /// This is the only member here that returns an IReadOnlyCollection instead of a List, so
        /// callers cannot add to or remove from the result in place.
        /// </summary>
        Task<IReadOnlyCollection<DocumentLease>> DocumentLease_GetActiveAsync();

        /// <summary>
        /// Looks up by document id and returns a nullable lease, so a caller can check for an
        /// existing holder before trying to acquire.
        /// </summary>
        Task<DocumentLease?> DocumentLease_FindByDocumentIdAsync(Guid documentId);

        /// <summary>
        /// The first Guid is named id here but documentId in DocumentLease_ForceAcquireAsync; both
        /// come before terminalId, so a positional swap of the two Guids would still compile. The
        /// nullable result means the call can return no lease.
        /// </summary>
        Task<DocumentLease?> DocumentLease_AcquireAsync(Guid id, Guid terminalId, TimeSpan ttl);

        /// <summary>
        /// Takes the held lease object and a new TimeSpan, so each renewal sets its own length. For
        /// example, renewing every 10 s with a 30 s ttl leaves 20 s of slack.
        /// </summary>
        Task<DocumentLease?> DocumentLease_RenewAsync(DocumentLease documentLease, TimeSpan ttl);

        /// <summary>
        /// Takes the lease object, not an id, and returns only a bool.
        /// </summary>
        Task<bool> DocumentLease_ReleaseAsync(DocumentLease documentLease);

        /// <summary>
        /// The parameters are the same as DocumentLease_AcquireAsync in the same order, so
        /// switching between normal and forced acquisition needs no change to the arguments.
        /// </summary>
        Task<DocumentLease?> DocumentLease_ForceAcquireAsync(Guid documentId, Guid terminalId, TimeSpan ttl);

        #endregion
        #region Document

        /// <summary>
        /// The filter comes first, so a caller who wants only includes must name that argument.
        /// </summary>
        Task<List<Document>> Document_GetAllAsync(DocumentFilter? filter = null, string[]? includes = null, bool includeDeleted = false);

        /// <summary>
        /// Takes the same DocumentFilter and includeDeleted flag as Document_GetAllAsync but no
        /// includes, since only a count comes back. This lets a caller size a result before loading
        /// it.
        /// </summary>
        Task<int> Document_GetCountAsync(DocumentFilter? filter = null, bool includeDeleted = false);

        /// <summary>
        /// Takes one id but returns a list, so the result can hold more than one document.
        /// </summary>
        Task<List<Document>> Document_GetDocumentWithRelatedList(Guid id, string[]? includes = null);

        /// <returns>The documents whose ID, that were not replaced. The others are dropped since replaced by an already synced one.</returns>
        Task<List<Document>> Document_SyncManyAsync(List<Document> documents);

        /// <summary>
        /// Both Guids are nullable but have no defaults, so each call must pass both, even if only
        /// as null.
        /// </summary>
        Task<DateTime?> Document_GetLastDateAsync(Guid? documentTypeId, Guid? seriesId);

        /// <summary>
        /// Retrieves the most recent update timestamp for documents that match the specified filter criteria.
        /// </summary>
        /// <remarks>The method considers both soft-deleted and non-deleted documents based on the
        /// includeDeleted parameter.</remarks>
        /// <param name="seriesId">The identifier of the document series to filter by. If null, documents from all series are included.</param>
        /// <param name="destinationLocationId">The identifier of the destination location to filter by. If null, documents with any destination location are
        /// included.</param>
        /// <param name="includeDeleted">true to include documents marked as deleted; otherwise, false to include only active documents.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the most recent update timestamp
        /// for the matching documents, or null if no documents match the criteria.</returns>
        Task<DateTime?> Document_GetLastUpdatedAtAsync(Guid? seriesId = null, Guid? destinationLocationId = null, bool includeDeleted = false);

        /// <summary>
        /// seriesId is nullable but has no default, so it must always be given, while
        /// destinationLocationId defaults to null. The seriesId, destinationLocationId and
        /// includeDeleted parameters match Document_GetLastUpdatedAtAsync, so a timestamp read
        /// there can be passed back here with the same filter values.
        /// </summary>
        Task<List<Document>> Document_GetUpdatedSinceAsync(DateTime dateTime, Guid? seriesId, Guid? destinationLocationId = null, string[]? includes = null, bool includeDeleted = false);

        Task<Document?> Document_FindByIdAsync(Guid documentId, string[]? includes = null);

        /// <summary>
        /// Returns a single nullable document for a production batch id.
        /// </summary>
        Task<Document?> Document_FindByProductionBatchIdAsync(Guid productionBatchId, string[]? includes = null);

        /// <summary>
        /// Looks up by a barcode string; Product_FindByBarcodeAsync takes the same kind of input
        /// but searches products.
        /// </summary>
        Task<Document?> Document_FindByBarcodeAsync(string barcode, string[]? includes = null);

        /// <summary>
        /// Returns one nullable document even though the lookup is by a related id.
        /// </summary>
        Task<Document?> Document_FindByRelatedDocumentIdAsync(Guid id, string[]? includes = null);

        Task<PaginatedResult<Document>> Document_GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);

        /// <summary>
        /// The type and series ids are nullable and come before the page arguments, so they must
        /// always be passed, even as null.
        /// </summary>
        Task<PaginatedResult<Document>> Document_GetPaginatedOfTypeAndSeriesAsync(Guid? documentTypeId, Guid? seriesId, int pageNumber, int pageSize, string? search = null, string[]? includes = null);

        /// <summary>
        /// Unlike paging, navigation needs a non-nullable documentTypeId and seriesId, so walking
        /// through documents always stays within one type and one series.
        /// </summary>
        Task<Document?> Document_GetFirstAsync(Guid documentTypeId, Guid seriesId, List<OrderCriterion<Document>>? orderCriteria = null, string[]? includes = null);

        Task<Document?> Document_GetLastAsync(Guid documentTypeId, Guid seriesId, List<OrderCriterion<Document>>? orderCriteria = null, string[]? includes = null);

        /// <summary>
        /// Three Guids come in a row — type, series, current — so a positional swap still compiles;
        /// named arguments guard against that. The same applies to Document_GetPreviousAsync.
        /// </summary>
        Task<Document?> Document_GetNextAsync(Guid documentTypeId, Guid seriesId, Guid currentId, List<OrderCriterion<Document>>? orderCriteria = null, string[]? includes = null);

        Task<Document?> Document_GetPreviousAsync(Guid documentTypeId, Guid seriesId, Guid currentId, List<OrderCriterion<Document>>? orderCriteria = null, string[]? includes = null);

        /// <summary>
        /// The status is given by a code string, not an id, and the updated document comes back as
        /// nullable.
        /// </summary>
        Task<Document?> Document_SetDocumentStatusAsync(Guid documentId, string documentStatusCode);

        /// <summary>
        /// A single save returns a nullable document; this region has no separate Add or Update.
        /// </summary>
        Task<Document?> Document_SaveDocumentAsync(Document document);

        #endregion

        #region DocumentLine

        /// <summary>
        /// Together with DocumentLineAllocation_GetByDocumentLineIdAsync, this walks the Document →
        /// DocumentLine → DocumentLineAllocation chain one level per call.
        /// </summary>
        Task<List<DocumentLine>> DocumentLine_GetByDocumentIdAsync(Guid documentId, string[]? includes = null);

        /// <summary>
        /// Add and Update both return a nullable line.
        /// </summary>
        Task<DocumentLine?> DocumentLine_AddAsync(DocumentLine documentLine);

        Task<DocumentLine?> DocumentLine_UpdateAsync(DocumentLine documentLine);

        #endregion

        #region DocumentLineAllocation

        /// <summary>
        /// Returns every allocation for one line id; includes is optional.
        /// </summary>
        Task<List<DocumentLineAllocation>> DocumentLineAllocation_GetByDocumentLineIdAsync(Guid documentLineId, string[]? includes = null);

        #endregion

        #region DocumentType

        Task<List<DocumentType>> DocumentType_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        /// <summary>
        /// Types can be pulled by a DateTime cut-off as well as all at once.
        /// </summary>
        Task<List<DocumentType>> DocumentType_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region DocumentStatus

        /// <summary>
        /// Only a full list is offered; statuses are not written through this interface.
        /// </summary>
        Task<List<DocumentStatus>> DocumentStatus_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region DocumentTypeDocumentStatusMapping

        Task<DocumentTypeDocumentStatusMapping?> DocumentTypeDocumentStatusMapping_FindByIdAsync(Guid id, string[]? includes = null);

        /// <summary>
        /// Mappings can be read all at once, for one document type, by id, or from a DateTime
        /// cut-off; none can be written here.
        /// </summary>
        Task<List<DocumentTypeDocumentStatusMapping>> DocumentTypeDocumentStatusMapping_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        Task<List<DocumentTypeDocumentStatusMapping>> DocumentTypeDocumentStatusMapping_GetByDocumentTypeIdAsync(Guid documentTypeId, string[]? includes = null);

        Task<List<DocumentTypeDocumentStatusMapping>> DocumentTypeDocumentStatusMapping_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region Driver

        /// <summary>
        /// The Driver region follows the Carrier shape but has no VAT lookup, no filter on GetAll
        /// or paging, and no second paging variant.
        /// </summary>
        Task<Driver?> Driver_FindByIdAsync(Guid id, string[]? includes = null);

        Task<Driver?> Driver_FindByCodeAsync(string code, string[]? includes = null);

        Task<List<Driver>> Driver_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        Task<List<Driver>> Driver_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        Task<PaginatedResult<Driver>> Driver_GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);

        Task<Driver?> Driver_GetFirstAsync(List<OrderCriterion<Driver>>? orderCriteria = null, string[]? includes = null);

        Task<Driver?> Driver_GetLastAsync(List<OrderCriterion<Driver>>? orderCriteria = null, string[]? includes = null);

        Task<Driver?> Driver_GetNextAsync(Guid currentId, List<OrderCriterion<Driver>>? orderCriteria = null, string[]? includes = null);

        Task<Driver?> Driver_GetPreviousAsync(Guid currentId, List<OrderCriterion<Driver>>? orderCriteria = null, string[]? includes = null);

        Task<Driver> Driver_AddAsync(Driver driver);

        Task<Driver> Driver_UpdateAsync(Driver driver);

        Task<bool> Driver_DeleteAsync(Driver driver);

        /// <summary>
        /// Returns one SaveManyResult for the whole list of drivers.
        /// </summary>
        Task<SaveManyResult> Driver_SaveManyAsync(List<Driver> drivers);



        #endregion

        #region EggGraderType
        Task<List<EggGraderType>> EggGraderType_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        Task<List<EggGraderType>> EggGraderType_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        /// <summary>
        /// Egg grader types can only be read: as a full list, from a cut-off, or by id.
        /// </summary>
        Task<EggGraderType?> EggGraderType_FindByIdAsync(Guid id, string[]? includes = null);
        #endregion

        #region EggGraderProductionSystemMapping

        Task<List<EggGraderProductionSystemMapping>> EggGraderProductionSystemMapping_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        Task<List<EggGraderProductionSystemMapping>> EggGraderProductionSystemMapping_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        Task<EggGraderProductionSystemMapping?> EggGraderProductionSystemMapping_FindByIdAsync(Guid id, string[]? includes = null);

        /// <summary>
        /// Returns a nullable list, so null and an empty list are both possible results and callers
        /// must check for both. The parameter is named id but is passed to a lookup by egg grader.
        /// </summary>
        Task<List<EggGraderProductionSystemMapping>?> EggGraderProductionSystemMapping_GetByEggGraderIdAsync(Guid id, string[]? includes = null);

        /// <summary>
        /// Add and Update return a non-nullable mapping, and Delete returns a bool.
        /// </summary>
        Task<EggGraderProductionSystemMapping> EggGraderProductionSystemMapping_AddAsync(EggGraderProductionSystemMapping eggGraderProductionSystemMapping);

        Task<EggGraderProductionSystemMapping> EggGraderProductionSystemMapping_UpdateAsync(EggGraderProductionSystemMapping eggGraderProductionSystemMapping);

        Task<bool> EggGraderProductionSystemMapping_DeleteAsync(EggGraderProductionSystemMapping eggGraderProductionSystemMapping);

        #endregion

        #region EggGrader

        Task<List<EggGrader>> EggGrader_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        Task<List<EggGrader>> EggGrader_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        /// <summary>
        /// The EggGrader region has paging and code lookup but no First/Last/Next/Previous
        /// navigation.
        /// </summary>
        Task<PaginatedResult<EggGrader>> EggGrader_GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);

        Task<EggGrader?> EggGrader_FindByIdAsync(Guid id, string[]? includes = null);

        Task<EggGrader?> EggGrader_FindByCodeAsync(string code, string[]? includes = null);

        Task<EggGrader> EggGrader_AddAsync(EggGrader eggGrader);

        Task<EggGrader> EggGrader_UpdateAsync(EggGrader eggGrader);

        Task<bool> EggGrader_DeleteAsync(EggGrader eggGrader);

        #endregion

        #region EggGraderProduct

        Task<List<EggGraderProduct>> EggGraderProduct_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        Task<List<EggGraderProduct>> EggGraderProduct_GetByEggGraderIdAsync(Guid eggGraderId, string[]? includes = null);

        /// <summary>
        /// A single Save takes the place of separate Add and Update members and returns a
        /// non-nullable entity.
        /// </summary>
        Task<EggGraderProduct> EggGraderProduct_SaveAsync(EggGraderProduct eggGraderProduct);

        #endregion

        #region EggDefect

        Task<List<EggDefect>> EggDefect_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region EggGrade

        Task<List<EggGrade>> EggGrade_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region EggProductionSystem

        Task<List<EggProductionSystem>> EggProductionSystem_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        /// <summary>
        /// Production systems can be read as a full list or from a DateTime cut-off only.
        /// </summary>
        Task<List<EggProductionSystem>> EggProductionSystem_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region EggSize

        Task<EggSize?> EggSize_FindByIdAsync(Guid id, string[]? includes = null);

        Task<List<EggSize>> EggSize_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        Task<PaginatedResult<EggSize>> EggSize_GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);

        Task<EggSize?> EggSize_GetFirstAsync(List<OrderCriterion<EggSize>>? orderCriteria = null, string[]? includes = null);

        Task<EggSize?> EggSize_GetLastAsync(List<OrderCriterion<EggSize>>? orderCriteria = null, string[]? includes = null);

        Task<EggSize?> EggSize_GetNextAsync(Guid currentId, List<OrderCriterion<EggSize>>? orderCriteria = null, string[]? includes = null);

        Task<EggSize?> EggSize_GetPreviousAsync(Guid currentId, List<OrderCriterion<EggSize>>? orderCriteria = null, string[]? includes = null);

        /// <summary>
        /// EggSize has navigation and a single Save but no Delete member.
        /// </summary>
        Task<EggSize> EggSize_SaveAsync(EggSize eggSize);

        #endregion

        #region Employee

        Task<Employee?> Employee_FindByIdAsync(Guid id, string[]? includes = null);

        Task<Employee?> Employee_FindByCodeAsync(string code, string[]? includes = null);

        Task<List<Employee>> Employee_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        Task<List<Employee>> Employee_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        Task<PaginatedResult<Employee>> Employee_GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);

        Task<Employee?> Employee_GetFirstAsync(List<OrderCriterion<Employee>>? orderCriteria = null, string[]? includes = null);

        Task<Employee?> Employee_GetLastAsync(List<OrderCriterion<Employee>>? orderCriteria = null, string[]? includes = null);

        Task<Employee?> Employee_GetNextAsync(Guid currentId, List<OrderCriterion<Employee>>? orderCriteria = null, string[]? includes = null);

        Task<Employee?> Employee_GetPreviousAsync(Guid currentId, List<OrderCriterion<Employee>>? orderCriteria = null, string[]? includes = null);

        Task<Employee> Employee_AddAsync(Employee employee);

        Task<Employee> Employee_UpdateAsync(Employee employee);

        Task<bool> Employee_DeleteAsync(Employee employee);

        /// <summary>
        /// The parameter is named employee but holds a list; one SaveManyResult comes back for all
        /// of it.
        /// </summary>
        Task<SaveManyResult> Employee_SaveManyAsync(List<Employee> employee);

        #endregion

        #region HandlingUnit

        /// <summary>
        /// The parameter is named handlingUnitId, where most other FindById members just use id;
        /// callers that pass it by name must use this spelling.
        /// </summary>
        Task<HandlingUnit?> HandlingUnit_FindByIdAsync(Guid handlingUnitId, string[]? includes = null);

        /// <summary>
        /// Looks up by a label code string and returns a nullable handling unit.
        /// </summary>
        Task<HandlingUnit?> HandlingUnit_FindByLabelCodeAsync(string labelCode, string[]? includes = null);

        /// <summary>
        /// The filter comes first, so a caller who wants only includes must name that argument. The
        /// same HandlingUnitFilter type is used by the LastUpdatedAt and UpdatedSince members
        /// below.
        /// </summary>
        Task<List<HandlingUnit>> HandlingUnit_GetAllAsync(HandlingUnitFilter? filter = null, string[]? includes = null, bool includeDeleted = false);

        /// <summary>
        /// Gets the most recent <see cref="HandlingUnit.UpdatedAt"/> for handling units
        /// matching the supplied filter (synced-table server-detected mode).
        /// </summary>
        Task<DateTime?> HandlingUnit_GetLastUpdatedAtAsync(HandlingUnitFilter? filter = null, bool includeDeleted = false);

        /// <summary>
        /// Gets every handling unit matching <paramref name="filter"/> whose
        /// <see cref="HandlingUnit.UpdatedAt"/> is strictly greater than
        /// <paramref name="dateTime"/> (synced-table server-detected mode).
        /// </summary>
        Task<List<HandlingUnit>> HandlingUnit_GetUpdatedSinceAsync(
            DateTime dateTime,
            HandlingUnitFilter? filter = null,
            string[]? includes = null,
            bool includeDeleted = false);

        /// <summary>
        /// Load HUs by explicit ids. Used by the sync pull to fetch the exact set of
        /// handling units a device needs (cascade-driven; the device print subscription
        /// sends the parent document id and the server walks
        /// <c>Document → DocumentLine → DocumentLineAllocation → HU</c>).
        /// </summary>
        Task<List<HandlingUnit>> HandlingUnit_GetByIdsAsync(IEnumerable<Guid> ids, string[]? includes = null);

        /// <summary>
        /// A single Save returns a non-nullable handling unit.
        /// </summary>
        Task<HandlingUnit> HandlingUnit_SaveAsync(HandlingUnit handlingUnit);

        /// <summary>
        /// Returns a list of handling units, not a SaveManyResult, in the same way as
        /// Document_SyncManyAsync and Lot_SyncManyAsync.
        /// </summary>
        Task<List<HandlingUnit>> HandlingUnit_SyncManyAsync(List<HandlingUnit> handlingUnits);

        #endregion

        #region HandlingUnitType

        Task<List<HandlingUnitType>> HandlingUnitType_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        Task<HandlingUnitType?> HandlingUnitType_FindByIdAsync(Guid id, string[]? includes = null);

        Task<List<HandlingUnitType>> HandlingUnitType_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        /// <summary>
        /// HandlingUnitType has the full shape with paging, navigation and separate Add, Update and
        /// Delete members.
        /// </summary>
        Task<PaginatedResult<HandlingUnitType>> HandlingUnitType_GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);

        Task<HandlingUnitType?> HandlingUnitType_GetFirstAsync(List<OrderCriterion<HandlingUnitType>>? orderCriteria = null, string[]? includes = null);

        Task<HandlingUnitType?> HandlingUnitType_GetLastAsync(List<OrderCriterion<HandlingUnitType>>? orderCriteria = null, string[]? includes = null);

        Task<HandlingUnitType?> HandlingUnitType_GetNextAsync(Guid currentId, List<OrderCriterion<HandlingUnitType>>? orderCriteria = null, string[]? includes = null);

        Task<HandlingUnitType?> HandlingUnitType_GetPreviousAsync(Guid currentId, List<OrderCriterion<HandlingUnitType>>? orderCriteria = null, string[]? includes = null);

        Task<HandlingUnitType> HandlingUnitType_AddAsync(HandlingUnitType handlingUnitType);

        Task<HandlingUnitType> HandlingUnitType_UpdateAsync(HandlingUnitType handlingUnitType);

        Task<bool> HandlingUnitType_DeleteAsync(HandlingUnitType handlingUnitType);


        #endregion

        #region Inventory

        /// <summary>
        /// Takes the same optional InventoryFilter as the stock-level and history queries, so one
        /// filter object can be reused across all three.
        /// </summary>
        Task<List<RawStockLevel>> Inventory_GetRawStockLevelsAsync(InventoryFilter? filter = null);


        /// <summary>
        /// Gets stock levels according to the specified filter.
        /// </summary>
        /// <param name="filter">The filter to apply when retrieving stock levels.</param>
        /// <returns>List of stock levels matching the filter criteria.</returns>
        Task<List<StockLevel>> Inventory_GetStockLevelsAsync(InventoryFilter? filter = null);

        /// <summary>
        /// locationId is required and productTypeId is optional; a null productTypeId leaves the
        /// result without a product-type filter.
        /// </summary>
        Task<List<HandlingUnit>> Inventory_GetHandlingUnitsInLocationAsync(Guid locationId, Guid? productTypeId = null, string[]? includes = null);

        /// <summary>
        /// Gets stock (quantity) movements according to the specified filter.
        /// </summary>
        /// <param name="filter">The filter to apply when retrieving movements.</param>
        /// <returns>List of stock movements matching the filter criteria.</returns>
        Task<List<StockMovement>> Inventory_GetStockHistoryAsync(InventoryFilter? filter = null);

        /// <summary>
        /// Returns a nullable balance for a single product id.
        /// </summary>
        Task<StockBalance?> Inventory_GetStockBalanceAsync(Guid productId);

        /// <summary>
        /// The result maps Guid keys to decimal quantities. The contract does not promise a key for
        /// each id in productIds, so callers should read it with TryGetValue rather than the
        /// indexer.
        /// </summary>
        Task<Dictionary<Guid, decimal>> Inventory_GetCurrentStockForProductsAsync(List<Guid> productIds, InventoryFilter? filter = null);

        /// <summary>
        /// Returns a list rather than a dictionary, so the same product id can appear in more than
        /// one ProductQuantity entry.
        /// </summary>
        Task<List<ProductQuantity>> Inventory_GetCurrentStockForProductsAndPackagingsAsync(List<Guid> productIds, InventoryFilter? filter = null);

        #endregion

        #region Location

        Task<Location?> Location_FindByIdAsync(Guid id, string[]? includes = null);

        Task<List<Location>> Location_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        /// <summary>
        /// The filter comes first, so a caller who wants only includes must name that argument.
        /// </summary>
        Task<List<Location>> Location_GetAllAsync(LocationFilter? filter = null, string[]? includes = null, bool includeDeleted = false);

        /// <summary>
        /// Location paging takes a LocationFilter after the search text, in the same way as Carrier
        /// paging.
        /// </summary>
        Task<PaginatedResult<Location>> Location_GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, LocationFilter? filter = null, string[]? includes = null);

        Task<Location?> Location_GetFirstAsync(List<OrderCriterion<Location>>? orderCriteria = null, string[]? includes = null);

        Task<Location?> Location_GetLastAsync(List<OrderCriterion<Location>>? orderCriteria = null, string[]? includes = null);

        Task<Location?> Location_GetNextAsync(Guid currentId, List<OrderCriterion<Location>>? orderCriteria = null, string[]? includes = null);

        Task<Location?> Location_GetPreviousAsync(Guid currentId, List<OrderCriterion<Location>>? orderCriteria = null, string[]? includes = null);

        Task<Location> Location_AddAsync(Location location);

        Task<Location> Location_UpdateAsync(Location location);

        Task<bool> Location_DeleteAsync(Location location);

        #endregion

        #region LocationType

        Task<LocationType?> LocationType_FindByIdAsync(Guid id, string[]? includes = null);

        Task<List<LocationType>> LocationType_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        /// <summary>
        /// Location types can be read by id, as a full list, or from a DateTime cut-off.
        /// </summary>
        Task<List<LocationType>> LocationType_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region Lot

        Task<Lot?> Lot_FindByIdAsync(Guid id, string[]? includes = null);

        /// <summary>
        /// Load lots by explicit ids. Used by the sync pull for cascade-driven sync of
        /// production batches — the server resolves the batch's FK to the lot via
        /// <c>FinishedLotId</c> / <c>SupplyLotId</c> and ships the corresponding rows so
        /// the device's <c>ProductionBatch.TryAdaptToFinished</c> can attach the lot.
        /// </summary>
        Task<List<Lot>> Lot_GetByIdsAsync(IEnumerable<Guid> ids, string[]? includes = null);

        /// <summary>
        /// Unlike Lot_GetLastUpdatedAtAsync and Lot_GetUpdatedSinceAsync, this takes no
        /// includeDeleted flag.
        /// </summary>
        Task<List<Lot>> Lot_GetAllAsync(LotFilter? filter = null, string[]? includes = null);

        /// <summary>
        /// Gets the most recent <see cref="Lot.UpdatedAt"/> for lots matching the
        /// supplied filter (synced-table server-detected mode).
        /// </summary>
        Task<DateTime?> Lot_GetLastUpdatedAtAsync(LotFilter? filter = null, bool includeDeleted = false);

        /// <summary>
        /// Gets every lot matching <paramref name="filter"/> whose
        /// <see cref="Lot.UpdatedAt"/> is strictly greater than <paramref name="dateTime"/>
        /// (synced-table server-detected mode).
        /// </summary>
        Task<List<Lot>> Lot_GetUpdatedSinceAsync(
            DateTime dateTime,
            LotFilter? filter = null,
            string[]? includes = null,
            bool includeDeleted = false);

        Task<PaginatedResult<Lot>> Lot_GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);

        /// <summary>
        /// A single Save returns a non-nullable lot.
        /// </summary>
        Task<Lot> Lot_SaveAsync(Lot lot);

        /// <summary>
        /// Returns a list of lots, not a SaveManyResult.
        /// </summary>
        Task<List<Lot>> Lot_SyncManyAsync(List<Lot> lots);

        #endregion

        #region LotType

        Task<LotType?> LotType_FindByIdAsync(Guid id, string[]? includes = null);

        Task<List<LotType>> LotType_GetAllAsync(string[]? includes = null, bool includeDeleted = false);
        /// <summary>
        /// Lot types are read-only here: by id, as a full list, or from a DateTime cut-off.
        /// </summary>
        Task<List<LotType>> LotType_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
        #endregion

        #region PackagingMaterial

        /// <summary>
        /// Takes a whole PackSpecProduct object, a decimal quantity and a location id, all
        /// required. For example, a quantity of 100 at one location returns a list of
        /// PackagingMaterialStockModel entries for that pack spec product.
        /// </summary>
        Task<List<PackagingMaterialStockModel>> PackagingMaterial_GetPackagingMaterialStockAsync(PackSpecProduct packSpecProduct, decimal quantity, Guid locationId);

        #endregion

        #region PackSpec

        Task<PackSpec?> PackSpec_FindByIdAsync(Guid id, string[]? includes = null);

        /// <summary>
        /// Looks up by a code string; the result is nullable.
        /// </summary>
        Task<PackSpec?> PackSpec_FindByCodeAsync(string code, string[]? includes = null);

        Task<List<PackSpec>> PackSpec_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        Task<List<PackSpec>> PackSpec_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        Task<PaginatedResult<PackSpec>> PackSpec_GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);

        Task<PackSpec?> PackSpec_GetFirstAsync(List<OrderCriterion<PackSpec>>? orderCriteria = null, string[]? includes = null);

        Task<PackSpec?> PackSpec_GetLastAsync(List<OrderCriterion<PackSpec>>? orderCriteria = null, string[]? includes = null);

        Task<PackSpec?> PackSpec_GetNextAsync(Guid currentId, List<OrderCriterion<PackSpec>>? orderCriteria = null, string[]? includes = null);

        Task<PackSpec?> PackSpec_GetPreviousAsync(Guid currentId, List<OrderCriterion<PackSpec>>? orderCriteria = null, string[]? includes = null);

        /// <summary>
        /// PackSpec has separate Add, Update and Delete members, and Add and Update return
        /// non-nullable results.
        /// </summary>
        Task<PackSpec> PackSpec_AddAsync(PackSpec packSpec);

        Task<PackSpec> PackSpec_UpdateAsync(PackSpec packSpec);

        Task<bool> PackSpec_DeleteAsync(PackSpec packSpec);

        #endregion

        #region PackSpecLevel

        Task<List<PackSpecLevel>> PackSpecLevel_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region PackSpecMaterial

        Task<List<PackSpecMaterial>> PackSpecMaterial_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region PackSpecProduct

        Task<List<PackSpecProduct>> PackSpecProduct_GetByProductIdAsync(Guid productId, string[]? includes = null);

        /// <summary>
        /// Pack spec products can be read for one product id or all at once.
        /// </summary>
        Task<List<PackSpecProduct>> PackSpecProduct_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region Product

        Task<Product?> Product_FindByIdAsync(Guid id, string[]? includes = null);

        /// <summary>
        /// Looks up by a reference string alone; Product_FindBySupplierReferenceAsync needs a
        /// supplier id as well.
        /// </summary>
        Task<Product?> Product_FindByReferenceAsync(string reference, string[]? includes = null);

        Task<Product?> Product_FindByBarcodeAsync(string barcode, string[]? includes = null);

        /// <summary>
        /// Needs both a supplier id and a reference string, so the same reference can point to
        /// different products under different suppliers.
        /// </summary>
        Task<Product?> Product_FindBySupplierReferenceAsync(Guid supplierId, string reference, string[]? includes = null);

        /// <summary>
        /// The GTIN is scoped by supplier here, while Product_FindByPackagingGTINAsync takes a GTIN
        /// on its own.
        /// </summary>
        Task<Product?> Product_FindBySupplierGTINAsync(Guid supplierId, string gtin, string[]? includes = null);

        Task<Product?> Product_FindByPackagingGTINAsync(string gtin, string[]? includes = null);

        /// <summary>
        /// Takes a ProductFilter but no includeDeleted flag, unlike most GetAll members.
        /// </summary>
        Task<List<Product>> Product_GetAllAsync(ProductFilter? filter = null, string[]? includes = null);

        /// <summary>
        /// Narrows by product type id only; it has no includeDeleted flag.
        /// </summary>
        Task<List<Product>> Product_GetOfTypeAsync(Guid productTypeId, string[]? includes = null);

        Task<List<Product>> Product_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        Task<PaginatedResult<Product>> Product_GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, ProductFilter? filter = null, string[]? includes = null);

        Task<Product?> Product_GetFirstAsync(List<OrderCriterion<Product>>? orderCriteria = null, string[]? includes = null);

        Task<Product?> Product_GetLastAsync(List<OrderCriterion<Product>>? orderCriteria = null, string[]? includes = null);

        Task<Product?> Product_GetNextAsync(Guid currentId, List<OrderCriterion<Product>>? orderCriteria = null, string[]? includes = null);

        Task<Product?> Product_GetPreviousAsync(Guid currentId, List<OrderCriterion<Product>>? orderCriteria = null, string[]? includes = null);

        Task<Product> Product_AddAsync(Product product);

        Task<Product> Product_UpdateAsync(Product product);

        Task<bool> Product_DeleteAsync(Product product);

        /// <summary>
        /// Returns one SaveManyResult for the whole list of products.
        /// </summary>
        Task<SaveManyResult> Product_SaveManyAsync(List<Product> products);

        #endregion

        #region ProductHandlingUnitTypeMapping

        /// <summary>
        /// The filter comes first, so a caller who wants only includes must name that argument.
        /// </summary>
        Task<List<ProductHandlingUnitTypeMapping>> ProductHandlingUnitTypeMapping_GetAllAsync(ProductHandlingUnitTypeMappingFilter? filter = null, string[]? includes = null, bool includeDeleted = false);

        Task<ProductHandlingUnitTypeMapping?> ProductHandlingUnitTypeMapping_FindByIdAsync(Guid id, string[]? includes = null);

        Task<List<ProductHandlingUnitTypeMapping>> ProductHandlingUnitTypeMapping_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        Task<PaginatedResult<ProductHandlingUnitTypeMapping>> ProductHandlingUnitTypeMapping_GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);

        Task<ProductHandlingUnitTypeMapping> ProductHandlingUnitTypeMapping_AddAsync(ProductHandlingUnitTypeMapping productHandlingUnitTypeMapping);

        Task<ProductHandlingUnitTypeMapping> ProductHandlingUnitTypeMapping_UpdateAsync(ProductHandlingUnitTypeMapping productHandlingUnitTypeMapping);

        Task<bool> ProductHandlingUnitTypeMapping_DeleteAsync(ProductHandlingUnitTypeMapping productHandlingUnitTypeMapping);
        #endregion

        #region ProductEggSizeMapping
        Task<List<ProductEggSizeMapping>> ProductEggSizeMapping_GetAllAsync(ProductEggSizeMappingFilter? filter = null, string[]? includes = null, bool includeDeleted = false);

        Task<List<ProductEggSizeMapping>> ProductEggSizeMapping_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        Task<ProductEggSizeMapping?> ProductEggSizeMapping_FindByIdAsync(Guid id, string[]? includes = null);

        /// <summary>
        /// Returns a nullable list, so null and an empty list are both possible; the parameter is
        /// named id but is passed to a lookup by product.
        /// </summary>
        Task<List<ProductEggSizeMapping>?> ProductEggSizeMapping_GetByProductIdAsync(Guid id, string[]? includes = null);

        Task<ProductEggSizeMapping> ProductEggSizeMapping_AddAsync(ProductEggSizeMapping productEggSizeMapping);

        Task<ProductEggSizeMapping> ProductEggSizeMapping_UpdateAsync(ProductEggSizeMapping productEggSizeMapping);

        Task<bool> ProductEggSizeMapping_DeleteAsync(ProductEggSizeMapping productEggSizeMapping);

        #endregion

        #region ProductionBatch

        Task<ProductionBatch?> ProductionBatch_FindByIdAsync(Guid productionBatchId, string[]? includes = null);

        Task<List<ProductionBatch>> ProductionBatch_GetAllAsync(ProductionBatchFilter? filter = null, string[]? includes = null, bool includeDeleted = false);

        /// <summary>
        /// The single Save returns a nullable batch, so callers must check for null.
        /// </summary>
        Task<ProductionBatch?> ProductionBatch_SaveAsync(ProductionBatch productionBatch);

        #endregion

        #region ProductPackaging

        Task<List<ProductPackaging>> ProductPackaging_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region ProductPackagingType

        /// <summary>
        /// The parameter is named productPackagingTypeId and not id, which matters when it is
        /// passed by name.
        /// </summary>
        Task<ProductPackagingType?> ProductPackagingType_FindByIdAsync(Guid productPackagingTypeId, string[]? includes = null);

        Task<List<ProductPackagingType>> ProductPackagingType_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        Task<List<ProductPackagingType>> ProductPackagingType_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        Task<PaginatedResult<ProductPackagingType>> ProductPackagingType_GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);

        Task<ProductPackagingType?> ProductPackagingType_GetFirstAsync(List<OrderCriterion<ProductPackagingType>>? orderCriteria = null, string[]? includes = null);

        Task<ProductPackagingType?> ProductPackagingType_GetLastAsync(List<OrderCriterion<ProductPackagingType>>? orderCriteria = null, string[]? includes = null);

        Task<ProductPackagingType?> ProductPackagingType_GetNextAsync(Guid currentId, List<OrderCriterion<ProductPackagingType>>? orderCriteria = null, string[]? includes = null);

        Task<ProductPackagingType?> ProductPackagingType_GetPreviousAsync(Guid currentId, List<OrderCriterion<ProductPackagingType>>? orderCriteria = null, string[]? includes = null);

        /// <summary>
        /// Save and Delete are offered, with no separate Add or Update.
        /// </summary>
        Task<ProductPackagingType> ProductPackagingType_SaveAsync(ProductPackagingType productPackagingType);

        Task<bool> ProductPackagingType_DeleteAsync(ProductPackagingType productPackagingType);

        #endregion

        #region ProductionRun

        Task<ProductionRun?> ProductionRun_FindByIdAsync(Guid id, string[]? includes = null);

        /// <summary>
        /// Returns at most one unfinished run for a grader, as a nullable value.
        /// </summary>
        Task<ProductionRun?> ProductionRun_FindUnfinishedAsync(Guid eggGraderId, string[]? includes = null);

        Task<List<ProductionRun>> ProductionRun_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        /// <summary>
        /// Lists unfinished runs across all graders; it has no includeDeleted flag.
        /// </summary>
        Task<List<ProductionRun>> ProductionRun_GetUnfinishedAsync(string[]? includes = null);

        Task<ProductionRun?> ProductionRun_SaveAsync(ProductionRun productionRun);

        /// <summary>
        /// Delete takes the whole run and returns a bool.
        /// </summary>
        Task<bool> ProductionRun_DeleteAsync(ProductionRun productionRun);

        #endregion

        #region ProductionRunSupply

        /// <summary>
        /// Each supply operation returns the whole nullable ProductionRun, not the supply, so
        /// callers replace their copy of the run with the returned one.
        /// </summary>
        Task<ProductionRun?> ProductionRun_AddSupplyAsync(Guid productionRunId, ProductionRunSupply productionRunSupply, string[]? includes = null);

        Task<ProductionRun?> ProductionRun_RemoveSupplyAsync(Guid productionRunId, Guid productionRunSupplyId, string[]? includes = null);

        /// <summary>
        /// The supply to activate is named by its id inside the run given by productionRunId.
        /// </summary>
        Task<ProductionRun?> ProductionRun_ActivateSupplyAsync(Guid productionRunId, Guid productionRunSupplyId, string[]? includes = null);

        #endregion

        #region ProductionRunProduct

        /// <summary>
        /// Add and Update pass a ProductionRunProduct object, while Start, Pause, Remove and Finish
        /// pass only its id. Each returns the updated run as nullable.
        /// </summary>
        Task<ProductionRun?> ProductionRun_AddProductAsync(Guid productionRunId, ProductionRunProduct productionRunProduct, string[]? includes = null);

        Task<ProductionRun?> ProductionRun_UpdateProductAsync(Guid productionRunId, ProductionRunProduct productionRunProduct, string[]? includes = null);

        /// <summary>
        /// Start, Pause and Finish take the same pair of ids, run first and product second; both
        /// are Guids, so swapping them still compiles.
        /// </summary>
        Task<ProductionRun?> ProductionRun_StartProductAsync(Guid productionRunId, Guid productionRunProductId, string[]? includes = null);

        Task<ProductionRun?> ProductionRun_PauseProductAsync(Guid productionRunId, Guid productionRunProductId, string[]? includes = null);

        Task<ProductionRun?> ProductionRun_RemoveProductAsync(Guid productionRunId, Guid productionRunProductId, string[]? includes = null);

        Task<ProductionRun?> ProductionRun_FinishProductAsync(Guid productionRunId, Guid productionRunProductId, string[]? includes = null);

        #endregion

        #region ProductionRunBox

        /// <summary>
        /// Takes the grader id, a GTIN and a box code rather than a run id, so the affected run is
        /// found from the grader and returned as nullable.
        /// </summary>
        Task<ProductionRun?> ProductionRun_ReportBoxLabeledAsync(Guid eggGraderId, string gtin, string boxCode);

        /// <summary>
        /// The arguments are the same as ProductionRun_ReportBoxLabeledAsync, so a box reported as
        /// labeled can be confirmed with the same values.
        /// </summary>
        Task<ProductionRun?> ProductionRun_ConfirmBoxAsync(Guid eggGraderId, string gtin, string boxCode);

        #endregion

        #region ProductionRunBatch

        /// <summary>
        /// The bool value sets or clears the awaiting-confirmation state of one batch in the run.
        /// </summary>
        Task<ProductionRun?> ProductionRun_SetBatchAwaitingConfirmationAsync(
            Guid productionRunId,
            Guid productionBatchId,
            bool value);

        /// <summary>
        /// The run id is named id here and productionRunId in the other batch members, which
        /// matters only for named arguments.
        /// </summary>
        Task<ProductionRun?> ProductionRun_ConfirmBatchFinishedProductsAsync(
            Guid id,
            Guid productionBatchId);

        Task<ProductionRun?> ProductionRun_ConfirmBatchByproductsAsync(
            Guid id,
            Guid productionBatchId);

        /// <summary>
        /// Two decimal quantities, cracked and dirty, come after three Guids; both are required, so
        /// a supply batch with neither is passed as 0 and 0.
        /// </summary>
        Task<ProductionRun?> ProductionRun_ConfirmSupplyBatchAsync(
            Guid productionRunId,
            Guid productionBatchId,
            Guid productionRunSupplyBatchId,
            decimal crackedQuantity,
            decimal dirtyQuantity);

        /// <summary>
        /// Finishes the batch, ignore batch.ProductionRunProductId.
        /// </summary>
        Task<ProductionRun?> ProductionRun_FinishBatchAsync(Guid productionRunId, Guid productionBatchId, string[]? includes = null);
        #endregion

        #region ProductionRunStatus

        Task<List<ProductionRunStatus>> ProductionRunStatus_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region ProductionRunSupplyStatus

        Task<List<ProductionRunSupplyStatus>> ProductionRunSupplyStatus_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region ProductionState

        /// <summary>
        /// Production states, like the status lists above, are read-only here.
        /// </summary>
        Task<List<ProductionState>> ProductionState_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region ProductType

        Task<List<ProductType>> ProductType_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region Series

        Task<Series?> Series_FindByIdAsync(Guid id, string[]? includes = null);

        /// <summary>
        /// Looks up a series by code string; SequenceCounter_GetNextLpnNumberAsync takes a whole
        /// Series object rather than an id or code.
        /// </summary>
        Task<Series?> Series_FindByCodeAsync(string code, string[]? includes = null);

        Task<List<Series>> Series_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        Task<List<Series>> Series_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        Task<PaginatedResult<Series>> Series_GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);

        Task<Series?> Series_GetFirstAsync(List<OrderCriterion<Series>>? orderCriteria = null, string[]? includes = null);

        Task<Series?> Series_GetLastAsync(List<OrderCriterion<Series>>? orderCriteria = null, string[]? includes = null);

        Task<Series?> Series_GetNextAsync(Guid currentId, List<OrderCriterion<Series>>? orderCriteria = null, string[]? includes = null);

        Task<Series?> Series_GetPreviousAsync(Guid currentId, List<OrderCriterion<Series>>? orderCriteria = null, string[]? includes = null);

        Task<Series> Series_AddAsync(Series series);

        Task<Series> Series_UpdateAsync(Series series);

        /// <summary>
        /// Series has separate Add, Update and Delete members.
        /// </summary>
        Task<bool> Series_DeleteAsync(Series series);

        #endregion

        #region StockTrackingType

        Task<StockTrackingType?> StockTrackingType_FindByIdAsync(Guid id, string[]? includes = null);

        /// <summary>
        /// Stock tracking types can be read by id or as a full list only.
        /// </summary>
        Task<List<StockTrackingType>> StockTrackingType_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region Supplier

        Task<Supplier?> Supplier_FindByIdAsync(Guid id, string[]? includes = null);

        Task<Supplier?> Supplier_FindByCodeAsync(string code, string[]? includes = null);

        Task<List<Supplier>> Supplier_GetAllAsync(SupplierFilter? filter = null, string[]? includes = null, bool includeDeleted = false);

        Task<List<Supplier>> Supplier_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        Task<PaginatedResult<Supplier>> Supplier_GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, SupplierFilter? filter = null, string[]? includes = null);

        Task<Supplier?> Supplier_GetFirstAsync(List<OrderCriterion<Supplier>>? orderCriteria = null, string[]? includes = null);

        Task<Supplier?> Supplier_GetLastAsync(List<OrderCriterion<Supplier>>? orderCriteria = null, string[]? includes = null);

        Task<Supplier?> Supplier_GetNextAsync(Guid currentId, List<OrderCriterion<Supplier>>? orderCriteria = null, string[]? includes = null);

        Task<Supplier?> Supplier_GetPreviousAsync(Guid currentId, List<OrderCriterion<Supplier>>? orderCriteria = null, string[]? includes = null);

        /// <summary>
        /// This is the only save here whose result is wrapped in Result&lt;Supplier&gt;, so callers
        /// unpack the supplier from the wrapper and cannot read it directly.
        /// </summary>
        Task<Result<Supplier>> Supplier_SaveAsync(Supplier supplier);

        Task<bool> Supplier_DeleteAsync(Supplier supplier);

        /// <summary>
        /// Returns one SaveManyResult for the whole list of suppliers.
        /// </summary>
        Task<SaveManyResult> Supplier_SaveManyAsync(List<Supplier> suppliers);

        #endregion

        #region Terminal

        Task<Terminal?> Terminal_FindByIdAsync(Guid id, string[]? includes = null);

        Task<Terminal?> Terminal_FindByCodeAsync(string code, string[]? includes = null);

        Task<List<Terminal>> Terminal_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        /// <summary>
        /// Selects terminals by a terminal type code string, not by a type id.
        /// </summary>
        Task<List<Terminal>> Terminal_GetByTerminalTypeCodeAsync(string terminalTypeCode, string[]? includes = null);

        Task<List<Terminal>> Terminal_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        Task<PaginatedResult<Terminal>> Terminal_GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);

        Task<Terminal?> Terminal_GetFirstAsync(List<OrderCriterion<Terminal>>? orderCriteria = null, string[]? includes = null);

        Task<Terminal?> Terminal_GetLastAsync(List<OrderCriterion<Terminal>>? orderCriteria = null, string[]? includes = null);

        Task<Terminal?> Terminal_GetNextAsync(Guid currentId, List<OrderCriterion<Terminal>>? orderCriteria = null, string[]? includes = null);

        Task<Terminal?> Terminal_GetPreviousAsync(Guid currentId, List<OrderCriterion<Terminal>>? orderCriteria = null, string[]? includes = null);

        Task<Terminal> Terminal_AddAsync(Terminal terminal);

        Task<Terminal> Terminal_UpdateAsync(Terminal terminal);

        Task<bool> Terminal_DeleteAsync(Terminal terminal);

        /// <summary>
        /// printer and reportId are strings, and reportId has the same type as ReportFile ids.
        /// numCopies is an int with no default. The list of handling unit identifiers is optional
        /// and defaults to null.
        /// </summary>
        Task<bool> Terminal_PrintPalletLabelsAsync(Guid terminalId, Guid documentId, string printer, string reportId, int numCopies, List<string>? handlingUnitIdentifiers = null);

        /// <summary>
        /// Takes the same arguments as Terminal_PrintPalletLabelsAsync except the handling unit
        /// list, and also returns only a bool.
        /// </summary>
        Task<bool> Terminal_PrintDocumentAsync(Guid terminalId, Guid documentId, string printer, string reportId, int numCopies);

        #endregion

        #region TerminalScreen

        Task<List<TerminalScreen>> TerminalScreen_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region TerminalState

        Task<TerminalState?> TerminalState_FindByIdAsync(Guid id, string[]? includes = null);

        Task<List<TerminalState>> TerminalState_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        Task<List<TerminalState>> TerminalState_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        Task<TerminalState> TerminalState_AddAsync(TerminalState terminalState);

        /// <summary>
        /// Terminal states can be added and updated but have no Delete member here.
        /// </summary>
        Task<TerminalState> TerminalState_UpdateAsync(TerminalState terminalState);

        #endregion

        #region TerminalTemplate

        Task<List<TerminalTemplate>> TerminalTemplate_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        Task<List<TerminalTemplate>> TerminalTemplate_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        Task<PaginatedResult<TerminalTemplate>> TerminalTemplate_GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);

        Task<TerminalTemplate?> TerminalTemplate_FindByIdAsync(Guid id, string[]? includes = null);

        Task<TerminalTemplate?> TerminalTemplate_GetFirstAsync(List<OrderCriterion<TerminalTemplate>>? orderCriteria = null, string[]? includes = null);

        Task<TerminalTemplate?> TerminalTemplate_GetLastAsync(List<OrderCriterion<TerminalTemplate>>? orderCriteria = null, string[]? includes = null);

        Task<TerminalTemplate?> TerminalTemplate_GetNextAsync(Guid currentId, List<OrderCriterion<TerminalTemplate>>? orderCriteria = null, string[]? includes = null);

        Task<TerminalTemplate?> TerminalTemplate_GetPreviousAsync(Guid currentId, List<OrderCriterion<TerminalTemplate>>? orderCriteria = null, string[]? includes = null);

        Task<TerminalTemplate> TerminalTemplate_AddAsync(TerminalTemplate terminalTemplate);

        Task<TerminalTemplate> TerminalTemplate_UpdateAsync(TerminalTemplate terminalTemplate);

        /// <summary>
        /// TerminalTemplate has the full shape with paging, navigation and separate Add, Update and
        /// Delete members.
        /// </summary>
        Task<bool> TerminalTemplate_DeleteAsync(TerminalTemplate terminalTemplate);

        #endregion

        #region TerminalTemplateScreen

        Task<List<TerminalTemplateScreen>> TerminalTemplateScreen_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region TerminalType

        Task<List<TerminalType>> TerminalType_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region TerminalPrinter

        Task<List<TerminalPrinter>> TerminalPrinter_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        /// <summary>
        /// Takes a terminal id and printer names as strings, the same type as the printer parameter
        /// of the Terminal print calls, and returns the terminal's printers as a list.
        /// </summary>
        Task<List<TerminalPrinter>> TerminalPrinter_SyncAllAsync(Guid terminalId, List<string> printers);

        #endregion

        #region TradeLot

        Task<List<TradeLot>> TradeLot_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        Task<PaginatedResult<TradeLot>> TradeLot_GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);

        Task<TradeLot?> TradeLot_FindByIdAsync(Guid id, string[]? includes = null);

        Task<TradeLot?> TradeLot_FindByCodeAsync(string code, string[]? includes = null);

        /// <summary>
        /// A single Save is offered, with no Delete member.
        /// </summary>
        Task<TradeLot> TradeLot_SaveAsync(TradeLot tradeLot);

        #endregion

        #region UOM

        Task<UOM?> UOM_FindByIdAsync(Guid id, string[]? includes = null);

        Task<List<UOM>> UOM_GetAllAsync(UomFilter? filter = null, string[]? includes = null, bool includeDeleted = false);

        Task<List<UOM>> UOM_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        Task<PaginatedResult<UOM>> UOM_GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, UomFilter? filter = null, string[]? includes = null);

        /// <summary>
        /// Unlike other regions, the UOM navigation members take a UomFilter before the order
        /// criteria, so positional calls written for other regions do not fit here.
        /// </summary>
        Task<UOM?> UOM_GetFirstAsync(UomFilter? filter = null, List<OrderCriterion<UOM>>? orderCriteria = null, string[]? includes = null);

        Task<UOM?> UOM_GetLastAsync(UomFilter? filter = null, List<OrderCriterion<UOM>>? orderCriteria = null, string[]? includes = null);

        /// <summary>
        /// currentId comes first, then filter and criteria; keeping the filter the same across
        /// First, Next and Previous keeps the walk inside one filtered set.
        /// </summary>
        Task<UOM?> UOM_GetNextAsync(Guid currentId, UomFilter? filter = null, List<OrderCriterion<UOM>>? orderCriteria = null, string[]? includes = null);

        Task<UOM?> UOM_GetPreviousAsync(Guid currentId, UomFilter? filter = null, List<OrderCriterion<UOM>>? orderCriteria = null, string[]? includes = null);

        Task<UOM> UOM_AddAsync(UOM uom);

        Task<UOM> UOM_UpdateAsync(UOM uom);

        Task<bool> UOM_DeleteAsync(UOM uom);

        #endregion

        #region UOMCategory

        Task<List<UOMCategory>> UOMCategory_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        /// <summary>
        /// UOM categories can be read as a full list or from a DateTime cut-off.
        /// </summary>
        Task<List<UOMCategory>> UOMCategory_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        #endregion

        #region User

        Task<List<User>> User_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        Task<User?> User_FindByIdAsync(Guid id, string[]? includes = null);

        Task<User?> User_FindByUsernameAsync(string username, string[]? includes = null);

        /// <summary>
        /// Looks up a user by PIN alone, returning a nullable user, the same input
        /// Auth_LoginWithPinCode takes.
        /// </summary>
        Task<User?> User_FindByPinCodeAsync(string pinCode, string[]? includes = null);

        /// <summary>
        /// Returns only a bool, so no user data comes back; userId is optional and defaults to
        /// null.
        /// </summary>
        Task<bool> User_PinCodeExistsAsync(string pinCode, Guid? userId = null);

        Task<List<User>> User_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        Task<PaginatedResult<User>> User_GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);

        Task<User?> User_GetFirstAsync(List<OrderCriterion<User>>? orderCriteria = null, string[]? includes = null);

        Task<User?> User_GetLastAsync(List<OrderCriterion<User>>? orderCriteria = null, string[]? includes = null);

        Task<User?> User_GetNextAsync(Guid currentId, List<OrderCriterion<User>>? orderCriteria = null, string[]? includes = null);

        Task<User?> User_GetPreviousAsync(Guid currentId, List<OrderCriterion<User>>? orderCriteria = null, string[]? includes = null);

        Task<User> User_AddAsync(User user);

        Task<User> User_UpdateAsync(User user);

        Task<bool> User_DeleteAsync(User user);

        #endregion

        #region Vehicle

        Task<List<Vehicle>> Vehicle_GetAllAsync(string[]? includes = null, bool includeDeleted = false);

        Task<List<Vehicle>> Vehicle_GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

        Task<PaginatedResult<Vehicle>> Vehicle_GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);

        Task<Vehicle?> Vehicle_FindByIdAsync(Guid id, string[]? includes = null);

        /// <summary>
        /// Looks up a vehicle by its licence plate string; the result is nullable.
        /// </summary>
        Task<Vehicle?> Vehicle_FindByLicensePlateAsync(string licensePlate, string[]? includes = null);

        Task<Vehicle?> Vehicle_GetFirstAsync(List<OrderCriterion<Vehicle>>? orderCriteria = null, string[]? includes = null);

        Task<Vehicle?> Vehicle_GetLastAsync(List<OrderCriterion<Vehicle>>? orderCriteria = null, string[]? includes = null);

        Task<Vehicle?> Vehicle_GetNextAsync(Guid currentId, List<OrderCriterion<Vehicle>>? orderCriteria = null, string[]? includes = null);

        Task<Vehicle?> Vehicle_GetPreviousAsync(Guid currentId, List<OrderCriterion<Vehicle>>? orderCriteria = null, string[]? includes = null);

        Task<Vehicle> Vehicle_AddAsync(Vehicle vehicle);

        Task<Vehicle> Vehicle_UpdateAsync(Vehicle vehicle);

        Task<bool> Vehicle_DeleteAsync(Vehicle vehicle);

        /// <summary>
        /// Returns one SaveManyResult for the whole list of vehicles.
        /// </summary>
        Task<SaveManyResult> Vehicle_SaveManyAsync(List<Vehicle> vehicles);

        #endregion

        #region ReportFile

        /// <summary>
        /// Report file reads take no includes array, only includeContent, which defaults to false,
        /// so callers must ask for content explicitly.
        /// </summary>
        Task<List<ReportFile>> ReportFile_GetAllAsync(bool includeContent = false);

        Task<List<ReportFile>> ReportFile_GetByTypeIdAsync(string typeId, bool includeContent = false);

        Task<List<ReportFile>> ReportFile_GetUpdatedSinceAsync(DateTime dateTime, bool includeContent = false);

        /// <summary>
        /// Report file ids are strings, not Guids, in every member of this region.
        /// </summary>
        Task<ReportFile?> ReportFile_FindByIdAsync(string id, bool includeContent = false);

        /// <summary>
        /// Add returns a non-nullable report, while Update, Rename and Duplicate return nullable
        /// ones.
        /// </summary>
        Task<ReportFile> ReportFile_AddAsync(ReportFile reportFile);

        Task<ReportFile?> ReportFile_UpdateAsync(ReportFile report);

        Task<ReportFile?> ReportFile_RenameAsync(string id, string name);

        /// <summary>
        /// Takes the source id and a new name and returns the copy as nullable.
        /// </summary>
        Task<ReportFile?> ReportFile_DuplicateAsync(string id, string name);

        Task<bool> ReportFile_DeleteAsync(ReportFile reportFile);

        #endregion

        #region SequenceCounter

        /// <summary>
        /// The next lot number depends on the production date passed in and comes back as a long.
        /// </summary>
        Task<long> SequenceCounter_AllocateNextLotNumberAsync(DateTime productionDate);

        /// <summary>
        /// Under the GS1 standard an SSCC has 18 digits: an extension digit, the company prefix, a
        /// serial reference and a check digit. The two inputs cover the first two parts. GS1 allows
        /// only 0–9 for the extension digit, while the int type accepts any value; a long is wide
        /// enough to hold a full 18-digit number.
        /// </summary>
        Task<long> SequenceCounter_GetNextSsccNumberAsync(string gs1Prefix, int extensionDigit);

        /// <summary>
        /// Takes whole Series and Location objects plus a date, not ids, and returns the next
        /// number as a long.
        /// </summary>
        Task<long> SequenceCounter_GetNextLpnNumberAsync(Series series, Location destinationLocation, DateTime date);

        #endregion
    }
}
