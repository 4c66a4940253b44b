/*
 * Declares a single asynchronous query that returns egg producers, optionally narrowed by a filter
 * object.
 */
using Shared.Common.Filters;
using Shared.Common.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.Interfaces;
public interface IEggProducerService {
    Task<List<EggProducer>> GetAllAsync(EggProducerFilter? filter = null);
}
