/*
 * Lease contract over documents. A terminal acquires a lease on a document for a ttl, then renews
 * or releases it, or can force acquisition. Acquire and renew return nullable leases, which allows
 * for refusal.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces;

public interface IDocumentLeaseStore {
		Task<IReadOnlyCollection<DocumentLease>> GetActiveAsync();

		Task<DocumentLease?> FindByDocumentIdAsync(Guid documentId);

		Task<DocumentLease?> AcquireAsync(Guid documentId, Guid terminalId, TimeSpan ttl);

		Task<DocumentLease?> RenewAsync(DocumentLease documentLease, TimeSpan ttl);

		Task<bool> ReleaseAsync(DocumentLease documentLease);

		Task<DocumentLease?> ForceAcquireAsync(Guid documentId, Guid terminalId, TimeSpan ttl);
}
