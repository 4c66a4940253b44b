/*
 * Holds a production run supply with two integer sets, Tracks and Lanes, all fixed once
 * constructed.
 */
using Shared.Common.Models;

namespace Shared.Common.ValueObjects
{
    public class SupplyChannel
    {
        public ProductionRunSupplyModel ProductionRunSupply { get; }
        public IReadOnlySet<int> Tracks { get; }
        public IReadOnlySet<int> Lanes { get; }
        /// <summary>
        /// Read anew on each access: a null lay date gives today's date, so the value changes after
        /// midnight.
        /// </summary>
        public DateTime LayDate => ProductionRunSupply.LayDate ?? DateTime.Today;

        public SupplyChannel(ProductionRunSupplyModel productionRunSupply, IReadOnlySet<int> tracks, IReadOnlySet<int> lanes)
        {
            ProductionRunSupply = productionRunSupply;
            Tracks = tracks;
            Lanes = lanes;
        }
    }
}
