/*
 * An address of one Customer, linked by CustomerId and to a Country by CountryId, with street,
 * postal code and city as text; Document uses it as a delivery address.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class CustomerAddress : BaseDbEntity
    {
        public Guid? CustomerId { get; set; }
        public Guid? CountryId { get; set; }
        public string Address { get; set; } = string.Empty;
        public string PostalCode { get; set; } = string.Empty;
        public string City { get; set; } = string.Empty;

        public Customer Customer { get; set; }
        public Country Country { get; set; }
    }
}
