/*
 * Names a template whose screens are held in TerminalTemplateScreen rows.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class TerminalTemplate : BaseDbEntity
    {
        public string Name { get; set; } = string.Empty;

        public List<TerminalTemplateScreen> TerminalTemplateScreens { get; set; }
    }
}
