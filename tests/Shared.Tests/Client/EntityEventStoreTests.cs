/*
 * Checks that hub client callbacks reach the handlers registered on an EntityEventStore, and that
 * disposing a registration stops only its own handler.
 */
using Microsoft.Extensions.Logging.Abstractions;
using Shared.Client.Hubs;
using Shared.Common.Entities;
using Shared.Events;

namespace Shared.Tests.Client;

public class EntityEventStoreTests
{
    /// <summary>
    /// A sealed subclass so the hub client base can be built over the store.
    /// </summary>
    private sealed class HubClient(EntityEventStore store) : BaseApiHubClient(store);

    [Fact]
    public async Task ACreatedEntityReachesTheCreatedHandlersUntilTheyAreDisposed()
    {
        var store = new EntityEventStore(NullLogger<EntityEventStore>.Instance);
        var created = new List<Guid?>();
        var changed = 0;
        var registration = store.RegisterHandler<EntityCreatedEvent<EggGrader>>(e => created.Add(e.Entity.Id));
        store.RegisterHandler<EntityChangedEvent<EggGrader>>(_ => changed++);
        var hubClient = new HubClient(store);
        var eggGrader = new EggGrader { Id = Guid.NewGuid() };

        await hubClient.EggGrader_Created(eggGrader);
        await hubClient.EggGrader_Updated(eggGrader);
        registration.Dispose();
        await hubClient.EggGrader_Created(eggGrader);

        // Only the first Created reaches the created handler, because the second comes after
        // Dispose.
        Assert.Equal([eggGrader.Id], created);
        // Three changed events over the three hub calls, since the changed handler stays
        // registered throughout.
        Assert.Equal(3, changed);
    }
}
