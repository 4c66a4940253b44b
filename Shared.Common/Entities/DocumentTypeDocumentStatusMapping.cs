/*
 * Pairs a DocumentType key with a DocumentStatus, marks whether that status is initial or final
 * for the type, and orders it by SortOrder.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class DocumentTypeDocumentStatusMapping : BaseDbEntity
    {
        public Guid? DocumentTypeId { get; set; }
        public Guid? DocumentStatusId { get; set; }
        public bool IsInitial { get; set; }
        public bool IsFinal { get; set; }
        public int SortOrder { get; set; }

        public DocumentStatus DocumentStatus { get; set; }
    }
}
