/*
 * Criteria for querying documents: specific ids, a type, a set of statuses, customer, supplier, a
 * date, a maximum date and a minimum promised delivery date, each of them nullable.
 */
namespace Shared.Common.Filters
{
    public class DocumentFilter
    {
        public List<Guid>? Ids { get; set; }
        public Guid? DocumentTypeId { get; set; }
        public List<Guid>? DocumentStatusIds { get; set; }
        public Guid? CustomerId { get; set; }
        public Guid? SupplierId { get; set; }
        public DateTime? Date { get; set; }
        public DateTime? MaxDate { get; set; }
        public DateTime? MinPromisedDeliveryDate { get; set; }
    }
}
