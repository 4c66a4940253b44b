/*
 * Join row linking one Document to one ProductionBatch, with navigation properties to both ends.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class DocumentProductionBatch : BaseDbEntity
    {
        public Guid? DocumentId { get; set; }
        public Guid? ProductionBatchId { get; set; }

        public Document Document { get; set; }
        public ProductionBatch ProductionBatch { get; set; }
    }
}
