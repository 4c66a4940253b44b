/*
 * Links one Document to one Terminal by their nullable keys.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class DocumentLease : BaseDbEntity
    {
        public Guid? DocumentId { get; set; }
        public Guid? TerminalId { get; set; }
    }
}
