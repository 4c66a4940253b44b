/*
 * Holds only the driver's name shown on printed documents.
 */
namespace Shared.Common.Dtos.Print
{
    public class DriverPrintDto
    {
        public required string Name { get; set; }
    }
}
