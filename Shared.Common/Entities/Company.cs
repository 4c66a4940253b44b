/*
 * Company entity with no members beyond those inherited from BaseDbEntity.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class Company : BaseDbEntity
    {
    }
}
