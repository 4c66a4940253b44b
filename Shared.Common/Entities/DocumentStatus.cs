/*
 * Document status with a Code, plus four fixed Guids for the open, confirmed, finished and closed
 * statuses, against which stored DocumentStatusId values can be compared.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class DocumentStatus : BaseDbEntity
    {
        public string Code { get; set; } = string.Empty;

        public static readonly Guid OpenId = new Guid("1A2B3C4D-5E6F-4708-8192-A1B2C3D4E5F6");
        public static readonly Guid ConfirmedId = new Guid("2B3C4D5E-6F70-4819-92A3-B2C3D4E5F6A7");
        public static readonly Guid FinishedId = new Guid("3C4D5E6F-7081-492A-A3B4-C3D4E5F6A7B8");
        public static readonly Guid ClosedId = new Guid("4D5E6F70-8192-4A3B-B4C5-D4E5F6A7B8C9");
    }
}
