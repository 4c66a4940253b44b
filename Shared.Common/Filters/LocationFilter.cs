/*
 * Optional location criteria: a parent id and three nullable flags for stock, egg receiving and
 * egg producing.
 */
namespace Shared.Common.Filters
{
    public class LocationFilter
    {
        public Guid? ParentId { get; set; }
        public bool? HasStock { get; set; }
        public bool? CanReceiveEggs { get; set; }
        public bool? ProducesEggs { get; set; }
    }
}
