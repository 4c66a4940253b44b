/*
 * One numbered line of a Document with a DocumentLineType, a product with optional packaging, UOM
 * and BOM, and both a Quantity and an OrderedQuantity. The line can be broken down further into
 * DocumentLineAllocation rows.
 */
using Shared.Common.Enums;
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class DocumentLine : BaseDbEntity
    {
        public Guid? DocumentId { get; set; }
        public int LineNumber { get; set; }
        public DocumentLineType DocumentLineType { get; set; }
        /// <summary>
        /// The origin fields point back to a line of another document by key, and they also keep
        /// that line's number.
        /// </summary>
        public Guid? OriginDocumentId { get; set; }
        public Guid? OriginDocumentLineId { get; set; }
        public int? OriginDocumentLineNumber { get; set; }
        public Guid? ProductId { get; set; }
        public Guid? ProductPackagingId { get; set; }
        public Guid? UOMId { get; set; }
        public Guid? BOMId { get; set; }
        public decimal Quantity { get; set; }
        public decimal OrderedQuantity { get; set; }

        public Product Product { get; set; }
        public ProductPackaging ProductPackaging { get; set; }
        public UOM UOM { get; set; }
        public BOM BOM { get; set; }

        public List<DocumentLineAllocation> DocumentLineAllocations { get; set; }
    }
}
