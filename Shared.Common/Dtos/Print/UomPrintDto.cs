/*
 * Carries a unit of measure's name, abbreviation and conversion factor for printing.
 */
namespace Shared.Common.Dtos.Print
{
    public class UomPrintDto
    {
        public required string Name { get; set; }
        public required string Abbreviation { get; set; }
        public required decimal Factor { get; set; }
    }
}
