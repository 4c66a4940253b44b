/*
 * Declares product data operations: lookups by several keys, filtered listing and paging, ordered
 * navigation, change tracking and single or bulk persistence. Two default methods build a
 * ProductFilter and delegate to GetAllAsync, so their results depend on how the implementation
 * applies that filter.
 */
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.Filters;

namespace Shared.Interfaces
{
    public interface IProductService
    {
        Task<Product?> FindByIdAsync(Guid id, string[]? includes = null);
        Task<List<Product>> GetUpdatedSinceAsync(
            DateTime dateTime,
            string[]? includes = null,
            bool includeDeleted = false);
        Task<Product?> FindByReferenceAsync(string reference, string[]? includes = null);
        Task<Product?> FindByBarcodeAsync(string barcode, string[]? includes = null);
        Task<Product?> FindBySupplierReferenceAsync(Guid supplierId, string reference, string[]? includes = null);
        Task<Product?> FindBySupplierGTINAsync(Guid supplierId, string gtin, string[]? includes = null);
        Task<Product?> FindByPackagingGTINAsync(string gtin, string[]? includes = null);
        Task<List<Product>> GetOfTypeAsync(Guid productTypeId, string[]? includes = null);
        Task<List<Product>> GetAllAsync(ProductFilter? filter = null, string[]? includes = null);
        Task<PaginatedResult<Product>> GetPaginatedAsync(
            int pageNumber,
            int pageSize,
            string? search = null,
            ProductFilter? filter = null,
            string[]? includes = null);
        /// <summary>
        /// The navigation lookups take optional order criteria, which SerializableOrderCriterion
        /// can convert to and from property names for storage or transport.
        /// </summary>
        Task<Product?> GetFirstAsync(
            List<Common.ValueObjects.OrderCriterion<Product>>? orderCriteria = null,
            string[]? includes = null);
        Task<Product?> GetLastAsync(
            List<Common.ValueObjects.OrderCriterion<Product>>? orderCriteria = null,
            string[]? includes = null);
        Task<Product?> GetNextAsync(
            Guid currentId,
            List<Common.ValueObjects.OrderCriterion<Product>>? orderCriteria = null,
            string[]? includes = null);
        Task<Product?> GetPreviousAsync(
            Guid currentId,
            List<Common.ValueObjects.OrderCriterion<Product>>? orderCriteria = null,
            string[]? includes = null);
        Task<Product> AddAsync(Product product);
        Task<Product> UpdateAsync(Product product);
        Task<Product> SaveAsync(Product product);
        /// <summary>
        /// Bulk saving reports separate created and updated counts instead of returning the saved
        /// products.
        /// </summary>
        Task<SaveManyResult> SaveManyAsync(List<Product> product);
        Task<bool> DeleteAsync(Product product);

        public async Task<Product?> FindRawEggProductWithDefectAsync(
            Guid eggProductionSystemId,
            Guid eggDefectId,
            string[]? includes = null)
        {
            // Narrows to active raw-egg products of one production system that carry the given
            // defect; each filter field holds a single value.
            var filter = new ProductFilter()
            {
                ActivityStatusId = ActivityStatus.ActiveId,
                EggProductionSystemIds = [eggProductionSystemId],
                EggDefectId = eggDefectId,
                ProductTypeIds = [ProductType.RawEggId]
            };

            // The whole filtered list is fetched and only its first element kept. With several
            // matches the pick follows GetAllAsync's order, and no match gives null.
            return (await GetAllAsync(filter, includes)).FirstOrDefault();
        }

        public async Task<List<Product>> GetRawEggProductsWithDefectAsync(
            Guid eggProductionSystemId,
            string[]? includes = null)
        {
            // Only status, production system and product type are set here, so every active
            // raw-egg product of that system is returned.
            var filter = new ProductFilter()
            {
                ActivityStatusId = ActivityStatus.ActiveId,
                EggProductionSystemIds = [eggProductionSystemId],
                ProductTypeIds = [ProductType.RawEggId]
            };

            return await GetAllAsync(filter, includes);
        }
    }
}
