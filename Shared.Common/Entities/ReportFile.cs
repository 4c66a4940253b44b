/*
 * Describes a stored report file by id, name, report type, last change, size and raw content.
 */
using Shared.Common.Generics;
using Shared.Common.Interfaces;

namespace Shared.Common.Entities
{
    public class ReportFile : BaseEntity
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string ReportTypeId { get; set; } = string.Empty;
        public DateTime LastModified { get; set; }
        public long Size { get; set; }
        /// <summary>
        /// A leading underscore marks the file as internal, so "_header" is internal; an empty name
        /// is not.
        /// </summary>
        public bool IsInternal => Name.Length > 0 ? Name[0] == '_' : false;
        public byte[] Content { get; set; }
    }
}
