/*
 * Wraps a ProductionRunSupply entity for binding, building a ProductionRunSupplyBatchModel for
 * each child batch entity and exposing the entity's fields through SetProperty-based properties.
 * The comma-separated TracksStr is parsed once into the Tracks collection, and every later change
 * to Tracks is written back to TracksStr in sorted, deduplicated form. Setters for the related
 * objects (production system, pavillion, supplier, status) also set the matching Id fields, and
 * EggProducer combines several of these fields into one value in both directions.
 */
using Shared.Common.Entities;
using Shared.Common.Enums;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Shared.Common.Models
{
    public class ProductionRunSupplyModel : BaseEntityModel<ProductionRunSupply>
    {
        public ProductionRunModel ProductionRun { get; private set; }

        public ObservableCollection<ProductionRunSupplyBatchModel> ProductionRunSupplyBatches { get; set; } = new();

        /// <summary>
        /// Get-only, so the CollectionChanged handler attached in the constructor stays on the one
        /// instance for the model's lifetime.
        /// </summary>
        public ObservableCollection<int> Tracks { get; } = new();

        public ProductionRunSupplyModel(ProductionRunSupply productionRunSupply, ProductionRunModel productionRunModel) : base(productionRunSupply)
        {
            this.ProductionRun = productionRunModel;

            // The child list is created if missing, so SyncCollection always receives a list, even
            // when the entity has no batches.
            productionRunSupply.ProductionRunSupplyBatches ??= new List<ProductionRunSupplyBatch>();

            SyncCollection(
                productionRunSupply.ProductionRunSupplyBatches,
                this.ProductionRunSupplyBatches,
                e => new ProductionRunSupplyBatchModel(e, this)
                );

            // Parsing skips empty and non-numeric parts and removes duplicates before sorting; for
            // example " 3, 1,x,3,," becomes 3,1,x,3, then 3,1,3, then 3,1, and finally 1,3.
            var trackList = productionRunSupply.TracksStr
                .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(s =>
                {
                    return int.TryParse(s, out var i) ? (int?)i : null;
                })
                .Where(n => n.HasValue)
                .Select(n => n.Value)
                .Distinct()
                .OrderBy(t => t)
                .ToList();

            Tracks.Clear();
            foreach (var num in trackList)
                Tracks.Add(num);

            // The handler is attached only after the initial fill, so loading the tracks does not
            // trigger a rewrite of TracksStr.
            Tracks.CollectionChanged += Tracks_CollectionChanged;
        }

        public string ScopeGroupLabel
        {
            get
            {
                // The label is computed by the run from the current Tracks contents, so it follows
                // any change to the tracks.
                return ProductionRun.GetScopeGroupLabelForTracks(this.Tracks);
            }
        }

        /// <summary>
        /// Only the string is normalized; the Tracks collection itself keeps its order and
        /// duplicates. For example, Tracks 5,2,5 gives TracksStr "2,5".
        /// </summary>
        private void Tracks_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            var normalized = this.Tracks
                .Distinct()
                .OrderBy(t => t)
                .ToList();

            TracksStr = string.Join(',', normalized);
        }


        public Guid? Id => _entity.Id;

        public Guid? ProductionRunId 
        {
            get => _entity.ProductionRunId;
            private set => SetProperty(_entity.ProductionRunId, value, _entity, (u, n) => u.ProductionRunId = n);
        }

        public int MobaId 
        {
            get => _entity.MobaId;
            set => SetProperty(_entity.MobaId, value, _entity, (u, n) => u.MobaId = n);
        }

        public EggProducerTypeCode? EggProducerTypeCode 
        {
            get => _entity.EggProducerTypeCode;
            set => SetProperty(_entity.EggProducerTypeCode, value, _entity, (u, n) => u.EggProducerTypeCode = n);
        }

        public DateTime? LayDate 
        {
            get => _entity.LayDate;
            set => SetProperty(_entity.LayDate, value, _entity, (u, n) => u.LayDate = n);
        }

        public InfeedTypeCode? InfeedTypeCode 
        {
            get => _entity.InfeedTypeCode;
            set => SetProperty(_entity.InfeedTypeCode, value, _entity, (u, n) => u.InfeedTypeCode = n);
        }

        public Guid? EggProductionSystemId 
        {
            get => _entity.EggProductionSystemId;
            private set => SetProperty(_entity.EggProductionSystemId, value, _entity, (u, n) => u.EggProductionSystemId = n);
        }

        public Guid? PavillionId 
        {
            get => _entity.PavillionId;
            private set => SetProperty(_entity.PavillionId, value, _entity, (u, n) => u.PavillionId = n);
        }

        public Guid? SupplierId 
        {
            get => _entity.SupplierId;
            private set => SetProperty(_entity.SupplierId, value, _entity, (u, n) => u.SupplierId = n);
        }

        public Guid? LotId 
        {
            get => _entity.LotId;
            private set => SetProperty(_entity.LotId, value, _entity, (u, n) => u.LotId = n);
        }

        /// <summary>
        /// IsActive is derived from IsNext, so a change here also has to announce IsActive.
        /// </summary>
        public bool IsNext 
        {
            get => _entity.IsNext;
            set
            {
                SetProperty(_entity.IsNext, value, _entity, (u, n) => u.IsNext = n);
                // abhängige Property-Change-Signal
                OnPropertyChanged(nameof(IsActive));
            }
        }

        public int SortOrder 
        {
            get => _entity.SortOrder;
            set => SetProperty(_entity.SortOrder, value, _entity, (u, n) => u.SortOrder = n);
        }

        public string EggProducerCode 
        {
            get => _entity.EggProducerCode;
            set => SetProperty(_entity.EggProducerCode, value, _entity, (u, n) => u.EggProducerCode = n);
        }

        public string TracksStr 
        {
            get => _entity.TracksStr;
            private set => SetProperty(_entity.TracksStr, value, _entity, (u, n) => u.TracksStr = n);
        }

        public Guid? ProductionRunSupplyStatusId 
        {
            get => _entity.ProductionRunSupplyStatusId;
            private set => SetProperty(_entity.ProductionRunSupplyStatusId, value, _entity, (u, n) => u.ProductionRunSupplyStatusId = n);
        }

        public EggProductionSystem? EggProductionSystem
        {
            get => _entity.EggProductionSystem;
            // The Id is set from the assigned object, and assigning null clears it; the other
            // related-object setters below follow the same pattern.
            set
            {
                SetProperty(_entity.EggProductionSystem, value, _entity, (u, n) => u.EggProductionSystem = n);
                EggProductionSystemId = value?.Id;
            }
        }

        public Location? Pavillion
        {
            get => _entity.Pavillion;
            set
            {
                SetProperty(_entity.Pavillion, value, _entity, (u, n) => u.Pavillion = n);
                PavillionId = value?.Id;
            }
        }

        public Supplier? Supplier
        {
            get => _entity.Supplier;
            set
            {
                SetProperty(_entity.Supplier, value, _entity, (u, n) => u.Supplier = n);
                SupplierId = value?.Id;
            }
        }

        public ProductionRunSupplyStatus? ProductionRunSupplyStatus
        {
            get => _entity.ProductionRunSupplyStatus;
            set
            {
                // IsActive reads the status code, so IsActive is announced together with the
                // status.
                SetProperty(_entity.ProductionRunSupplyStatus, value, _entity, (u, n) => u.ProductionRunSupplyStatus = n);
                ProductionRunSupplyStatusId = value?.Id;
                // abhängige Property-Change-Signal
                OnPropertyChanged(nameof(IsActive));
            }
        }

        /// <summary>
        /// Only the code is stored on the entity; the getter turns it back into an object with
        /// InfeedType.FromCode, and assigning null clears the code.
        /// </summary>
        public InfeedType? InfeedType
        {
            get
            {
                if (InfeedTypeCode.HasValue)
                    return InfeedType.FromCode(InfeedTypeCode!.Value);
                else
                    return null;
            }

            set => SetProperty(_entity.InfeedTypeCode, value?.Code, _entity, (u, n) => u.InfeedTypeCode = n);
        }

        /// <summary>
        /// Returns null unless a producer type and a production system are set, and unless an
        /// Internal type has a Pavillion or an External type has a Supplier. When these checks
        /// pass, a new EggProducer is built on every read.
        /// </summary>
        public EggProducer? EggProducer
        {
            get
            {
                if (EggProducerTypeCode == null)
                    return null;

                if (EggProductionSystem == null)
                    return null;
                if ((EggProducerTypeCode == Enums.EggProducerTypeCode.Internal) && (Pavillion == null))
                    return null;
                if ((EggProducerTypeCode == Enums.EggProducerTypeCode.External) && (Supplier == null))
                    return null;

                return new EggProducer()
                {
                    EggProducerTypeCode = EggProducerTypeCode.Value,
                    EggProductionSystem = EggProductionSystem,
                    Location = Pavillion,
                    Supplier = Supplier,
                    Code = EggProducerCode
                };
            }

            // Spreads the value over the individual properties, so each of them also updates its
            // Id. Null clears them all and sets the code to an empty string.
            set
            {
                EggProducerTypeCode = value?.EggProducerTypeCode;
                EggProductionSystem = value?.EggProductionSystem;
                Pavillion = value?.Location;
                Supplier = value?.Supplier;
                EggProducerCode = value?.Code ?? string.Empty;

                OnPropertyChanged(nameof(EggProducer));
            }
        }

        /// <summary>
        /// True only when the supply is not marked as next and its status code equals "active".
        /// </summary>
        public bool IsActive => !IsNext && ((ProductionRunSupplyStatus != null) && ProductionRunSupplyStatus.Code == "active");

        /// <summary>
        /// Goes through the batch entries in collection order, skips entries whose production batch
        /// cannot be resolved, and returns the first active batch, or null if none is active.
        /// </summary>
        public ProductionBatchModel? ActiveProductionBatch => ProductionRunSupplyBatches
            .Where(x => x.ProductionBatch != null)
            .Select(x => x.ProductionBatch)
            .FirstOrDefault(x => x!.IsActive);
    }
}
