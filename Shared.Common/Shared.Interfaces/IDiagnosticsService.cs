/*
 * Single-method contract that records a PerfTraceResult, a type nested in PerfTrace and brought in
 * by the using static directive.
 */
using static Shared.Common.Diagnostics.PerfTrace;

namespace Shared.Interfaces;

public interface IDiagnosticsService {
	Task LogPerfTraceAsync(PerfTraceResult perfTraceResult);
}
