/*
 * Pairs a value with the text shown for it, both fixed at construction.
 */
namespace Shared.Common
{
    public class Option<T>(T item, string display)
    {
        public T Item { get; } = item;
        public string Display { get; } = display;
    }
}
