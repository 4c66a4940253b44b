/*
 * Wraps a ProductionRunSupplyBatch entity so its fields can be read and changed through properties
 * that go through SetProperty on the wrapped entity, and keeps a link to the owning supply model.
 * The ProductionBatch is not held on the entity; it is looked up by ProductionBatchId among the
 * batches of the run reached through ProductionRunSupply.ProductionRun.
 */
using Shared.Common.Entities;

namespace Shared.Common.Models
{
    public class ProductionRunSupplyBatchModel : BaseEntityModel<ProductionRunSupplyBatch>
    {
        public ProductionRunSupplyModel ProductionRunSupply { get; private set; }

        public ProductionRunSupplyBatchModel(ProductionRunSupplyBatch productionRunSupplyBatch, ProductionRunSupplyModel productionRunSupplyModel) : base(productionRunSupplyBatch)
        {
            ProductionRunSupply = productionRunSupplyModel;
        }

        public Guid? Id => _entity.Id;

        public Guid? ProductionRunSupplyId 
        { 
            get => _entity.ProductionRunSupplyId;
            set => SetProperty(_entity.ProductionRunSupplyId, value, _entity, (u, n) => u.ProductionRunSupplyId = n);
        }

        public Guid? ProductionBatchId 
        { 
            get => _entity.ProductionBatchId;
            // The setter is private, so other classes cannot reassign which production batch this
            // entry points to.
            private set => SetProperty(_entity.ProductionBatchId, value, _entity, (u, n) => u.ProductionBatchId = n);
        }

        public bool IsConfirmed 
        { 
            get => _entity.IsConfirmed;
            set => SetProperty(_entity.IsConfirmed, value, _entity, (u, n) => u.IsConfirmed = n);
        }

        public decimal DirtyQuantity 
        { 
            get => _entity.DirtyQuantity;
            set => SetProperty(_entity.DirtyQuantity, value, _entity, (u, n) => u.DirtyQuantity = n);
        }

        public decimal CrackedQuantity 
        { 
            get => _entity.CrackedQuantity;
            set => SetProperty(_entity.CrackedQuantity, value, _entity, (u, n) => u.CrackedQuantity = n);
        }


        /// <summary>
        /// Yields null when no batch id is set or when no batch in the run has that id; for
        /// example, id X matches only a batch whose Id equals X, and the first such match is used.
        /// </summary>
        public ProductionBatchModel? ProductionBatch => ProductionBatchId != null ? ProductionRunSupply.ProductionRun.ProductionBatches.FirstOrDefault(pb => pb.Id == ProductionBatchId) : null;
    }
}
