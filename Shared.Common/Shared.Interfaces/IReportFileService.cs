/*
 * Declares the lookup of report files by type id, with their content included only when asked.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces;

public interface IReportFileService
{
    Task<List<ReportFile>> GetByTypeIdAsync(string typeId, bool includeContent = false);
}
