/*
 * Pairs a packaging product's required and available quantities, giving a green-tinted colour hex
 * when stock covers the need and a red-tinted one otherwise.
 */
using Shared.Common.Entities;

namespace Shared.Common.Models
{
    public class PackagingMaterialStockModel
    {
        public required Product Product { get; init; }
        
        public required UOM UOM { get; init; }
        public required decimal RequiredQuantity { get; init; }
        public required decimal AvailableQuantity { get; set; }
        /// <summary>
        /// Equal quantities count as enough.
        /// </summary>
        public string Color =>
            AvailableQuantity >= RequiredQuantity ? "#dcffdc" : "#ffcccc";
    }
}
