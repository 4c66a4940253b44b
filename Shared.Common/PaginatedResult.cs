/*
 * Holds one page of items and its paging totals; nothing here computes or checks those totals.
 */
namespace Shared.Common
{
    public class PaginatedResult<T> where T : class
    {
        public required List<T> Items { get; init; }
        public int TotalItems { get; init; }
        public int PageSize { get; init; }
        public int TotalPages { get; init; }
        public int CurrentPage { get; init; }
    }
}
