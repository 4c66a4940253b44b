/*
 * Carries one address as four required strings, each set when the object is initialized.
 */
namespace Shared.Common.Dtos.Print
{
    public class AddressPrintDto
    {
        public required string Address { get; set; }
        public required string PostalCode { get; set; }
        public required string City { get; set; }
        public required string Country { get; set; }
    }
}
