/*
 * Document type with a Code and a Description, plus the four fixed Guids ECId, EXId, RFId and
 * RMId.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class DocumentType : BaseDbEntity
    {
        public string Code { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// These are static readonly fields because a Guid cannot be a compile-time constant, and
        /// each value is created once when the type initializes.
        /// </summary>
        public static readonly Guid ECId = new Guid("A3F1C2D4-5B6E-4F70-8192-A3B4C5D6E7F1");
        public static readonly Guid EXId = new Guid("B4E2D3C5-6A7F-4081-92A3-B4C5D6E7F8A2");
        public static readonly Guid RFId = new Guid("C5D3E4F6-7B80-4192-A3B4-C5D6E7F8A9B3");
        public static readonly Guid RMId = new Guid("D6C4F5A7-8C91-42A3-B4C5-D6E7F8A9BAC4");
    }
}
