/*
 * Egg defect entity with no members beyond those of BaseDbEntity.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class EggDefect : BaseDbEntity
    {
    }
}
