using System;

namespace Shared.Common.ValueObjects
{
    public class Printer
    {
        public required string Name;
        public required PrinterType PrinterType;
        public Guid? TerminalId;
    }
}
