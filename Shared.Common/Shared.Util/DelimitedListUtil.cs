/*
 * Converts between comma-separated integer text with ranges and lists of integers, in both
 * directions.
 */
namespace Shared.Util;

public static class DelimitedListUtil
{
    /// <summary>
    /// Lê uma lista de inteiros separados por vírgulas, aceitando intervalos ("1-3,5" => 1,2,3,5).
    /// Os elementos inválidos são ignorados.
    /// </summary>
    public static List<int> ParseCommaSeparatedInts(string? text, bool distinct, bool sort)
    {
        var result = new List<int>();
        // Null text is treated as empty and gives an empty list; empty pieces are dropped and
        // surrounding spaces are trimmed.
        foreach (var part in (text ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            // A negative number such as "-3" splits into "" and "3", fails to parse and is
            // skipped; a reversed range such as "5-3" is skipped too.
            var bounds = part.Split('-', StringSplitOptions.TrimEntries);
            if (bounds.Length == 1 && int.TryParse(bounds[0], out var single))
                result.Add(single);
            else if (bounds.Length == 2 && int.TryParse(bounds[0], out var from) && int.TryParse(bounds[1], out var to) && from <= to)
                result.AddRange(Enumerable.Range(from, to - from + 1));
        }

        // Without sort, order follows the text and Distinct keeps first occurrences: "5,1-2,1"
        // with distinct gives 5,1,2.
        IEnumerable<int> values = result;
        if (distinct) values = values.Distinct();
        if (sort) values = values.Order();
        return values.ToList();
    }

    /// <summary>
    /// Escreve os inteiros ordenados, agrupando os consecutivos em intervalos ("1,2,3,5" => "1-3,5").
    /// </summary>
    public static string ToGroupedRangeString(this IEnumerable<int> values)
    {
        var ranges = new List<string>();
        // Input order and duplicates do not matter: {5,3,1,2,2} becomes 1,2,3,5.
        var ordered = values.Distinct().Order().ToList();
        for (int i = 0; i < ordered.Count;)
        {
            int j = i;
            while (j + 1 < ordered.Count && ordered[j + 1] == ordered[j] + 1) j++;
            // Tracing 1,2,3,5: at i=0, j advances to 2 and gives "1-3"; at i=3 the run is a single
            // value and gives "5"; the result is "1-3,5". Empty input gives an empty string.
            ranges.Add(i == j ? $"{ordered[i]}" : $"{ordered[i]}-{ordered[j]}");
            i = j + 1;
        }
        return string.Join(',', ranges);
    }
}
