/*
 * Names one printer attached to a terminal through an optional terminal key.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class TerminalPrinter : BaseDbEntity
    {
        public Guid? TerminalId { get; set; }
        public string Name { get; set; } = string.Empty;

        public Terminal Terminal { get; set; }
    }
}
