/*
 * Edit model for an egg grader: name, track and lane counts, accumulator flag, locations, synced
 * equipment models and lane groups. The track, lane and zone mappings are rebuilt from LaneGroups
 * on every read, and the lookup methods translate between tracks and lanes through them. Nothing
 * is cached, so a change to the groups shows on the next call.
 */
using Shared.Common.Entities;
using System.Collections.ObjectModel;

namespace Shared.Common.Models;

public class EggGraderModel : BaseEntityModel<EggGrader, EggGraderModel>, IFactory<EggGrader, EggGraderModel>
{
    public EggGraderModel() : this(new EggGrader()) { }

    public EggGraderModel(EggGrader eggGrader) : base(eggGrader)
    {
        // A null equipment list is replaced by a new list that is not stored on the entity, so
        // equipment added through the models lands only in that list.
        SyncCollection(eggGrader.EggGraderEquipments ?? [], EggGraderEquipments);
    }

    public static EggGraderModel New(EggGrader e) => new(e);

    public Guid? Id => _entity.Id;

    public string Name { get => _entity.Name; set => SetProperty(_entity.Name, value, _entity, (u, n) => u.Name = n); }

    public int NumTracks { get => _entity.NumTracks; set => SetProperty(_entity.NumTracks, value, _entity, (u, n) => u.NumTracks = n); }

    public int NumLanes { get => _entity.NumLanes; set => SetProperty(_entity.NumLanes, value, _entity, (u, n) => u.NumLanes = n); }

    public bool HasAccumulator { get => _entity.HasAccumulator; set => SetProperty(_entity.HasAccumulator, value, _entity, (u, n) => u.HasAccumulator = n); }

    public Location? PackingCenterLocation => _entity.PackingCenterLocation;

    public Location? VirtualLocation => _entity.VirtualLocation;

    public ObservableCollection<EggGraderEquipmentModel> EggGraderEquipments { get; } = [];

    /// <summary>Grupos de pistas que partilham as mesmas saídas (uma molhada).</summary>
    public List<LaneGroup> LaneGroups => _entity.LaneGroups ?? [];

    /// <summary>Pista => saídas que recebem os ovos dessa pista.</summary>
    public Dictionary<int, IReadOnlySet<int>> TrackLaneMappings => LaneGroups
        .SelectMany(g => g.Tracks.Select(track => (track, g.Lanes)))
        .GroupBy(x => x.track)
        .ToDictionary(g => g.Key, g => (IReadOnlySet<int>)g.SelectMany(x => x.Lanes).ToHashSet());

    /// <summary>Zona => saídas da zona.</summary>
    public Dictionary<int, List<int>> ZoneLaneMappings => LaneGroups
        .GroupBy(g => g.Zone)
        .ToDictionary(g => g.Key, g => g.SelectMany(x => x.Lanes).Distinct().Order().ToList());

    /// <summary>
    /// Returns each track whose lanes share at least one lane with the input. With groups {tracks
    /// 1,2 to lanes 1,2,3} and {track 2 to lane 4}, lanes {4} give {2}, lanes {1} give {1,2}, and
    /// empty input gives an empty set.
    /// </summary>
    public IReadOnlySet<int> GetTracksForLanes(IEnumerable<int> lanes)
    {
        var laneSet = lanes.ToHashSet();
        return TrackLaneMappings.Where(kv => kv.Value.Any(laneSet.Contains)).Select(kv => kv.Key).ToHashSet();
    }

    public IReadOnlySet<int> GetLanesForTracks(IEnumerable<int> tracks)
    {
        // Read once into a local because each access rebuilds the dictionary; inside the lambda it
        // would be rebuilt for every track.
        var mappings = TrackLaneMappings;
        // Tracks that belong to no group are skipped; with the groups above, tracks {1,9} give
        // lanes {1,2,3}.
        return tracks.Where(mappings.ContainsKey).SelectMany(t => mappings[t]).ToHashSet();
    }

    /// <summary>Alarga as pistas a todas as pistas dos grupos em que alguma delas está.</summary>
    public IReadOnlySet<int> ExpandTracksToLaneGroupScope(IEnumerable<int> tracks)
    {
        var trackSet = tracks.ToHashSet();
        // Expands one step only: with the groups above, {1} gives {1,2} through the first group,
        // {2} also gives {1,2}, and a track that belongs to no group yields nothing.
        return LaneGroups.Where(g => g.Tracks.Any(trackSet.Contains)).SelectMany(g => g.Tracks).ToHashSet();
    }
}
