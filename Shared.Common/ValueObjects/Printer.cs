/*
 * Names a printer and its type, optionally tied to a terminal by id.
 */
using System;
using Shared.Common.Models;

namespace Shared.Common.ValueObjects
{
    public class Printer
    {
        public required string Name;
        public required PrinterType PrinterType;
        public Guid? TerminalId;
    }
}
