/*
 * Places a screen in a terminal template; SortOrder gives its position among that template's
 * screens.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class TerminalTemplateScreen : BaseDbEntity
    {
        public Guid? TerminalTemplateId { get; set; }
        public Guid? TerminalScreenId { get; set; }
        public int SortOrder { get; set; }

        public TerminalScreen TerminalScreen { get; set; }
    }
}
