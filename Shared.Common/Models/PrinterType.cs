namespace Shared.Common.Models
{
    /// <summary>
    /// Specifies the type of printing service.
    /// Used to determine how labels should be printed.
    /// </summary>
    public enum PrinterType
    {
        /// <summary>
        /// Local printing - .NET processes ZPL and renders in memory.
        /// </summary>
        Local,
        
        /// <summary>
        /// Remote printing - Print Server processes ZPL and prints to Zebra printer.
        /// </summary>
        Remote
    }
}
