/*
 * Turns a scanned GS1 string into its application identifier elements, in bracketed form or raw
 * with GS separators, and checks each element against the length tables. Only the SSCC and the two
 * GTINs are kept. Any malformed or unknown element makes the whole parse return null rather than a
 * partial result.
 */
namespace Shared.Client.Services;

/// <summary>
/// Os identificadores de aplicação GS1 lidos de um código de barras GS1-128 / DataMatrix.
/// </summary>
public class Gs1Data
{
    /// <summary>AI (00): SSCC da unidade logística.</summary>
    public string? Sscc { get; set; }

    /// <summary>AI (01): GTIN do artigo.</summary>
    public string? Gtin { get; set; }

    /// <summary>AI (02): GTIN dos artigos contidos na unidade logística.</summary>
    public string? TradeItemGtin { get; set; }

    /// <summary>
    /// ASCII GS, the FNC1 separator that ends a variable-length element in raw scans.
    /// </summary>
    private const char GroupSeparator = '\u001D';

    /// <summary>
    /// Lists AIs whose values have an exact digit count, so raw parsing needs no separator after
    /// them; e.g. "00" takes the next 18 characters.
    /// </summary>
    private static readonly Dictionary<string, int> FixedLengthAis = new()
    {
        ["00"] = 18, ["01"] = 14, ["02"] = 14,
        ["11"] = 6, ["12"] = 6, ["13"] = 6, ["15"] = 6, ["16"] = 6, ["17"] = 6,
        ["20"] = 2,
    };

    /// <summary>
    /// Lists AIs with a maximum length; in raw text their value runs to the next GS or to the end.
    /// </summary>
    private static readonly Dictionary<string, int> VariableLengthAis = new()
    {
        ["10"] = 20, ["21"] = 20, ["22"] = 20, ["37"] = 8, ["90"] = 30,
    };

    /// <summary>
    /// Lê os AIs de um código GS1, com parênteses ("(01)...(10)...") ou em bruto com separador FNC1 (GS);
    /// null quando o texto não é um código GS1 completo.
    /// </summary>
    public static Gs1Data? Parse(string? barcode)
    {
        if (string.IsNullOrWhiteSpace(barcode))
            return null;

        var text = barcode.Trim();
        // Drops a three-character symbology identifier such as "]C1" that a scanner may prefix.
        if (text.StartsWith(']') && text.Length > 3)
            text = text[3..];

        var elements = text.StartsWith('(') ? ParseBracketed(text) : ParseRaw(text);
        if (elements == null || elements.Count == 0)
            return null;

        // Other known AIs are checked but not kept.
        return new Gs1Data
        {
            Sscc = elements.GetValueOrDefault("00"),
            Gtin = elements.GetValueOrDefault("01"),
            TradeItemGtin = elements.GetValueOrDefault("02"),
        };
    }

    private static Dictionary<string, string>? ParseBracketed(string text)
    {
        var elements = new Dictionary<string, string>();
        var position = 0;
        while (position < text.Length)
        {
            if (text[position] != '(')
                return null;
            // The value runs from ')' to the next '(' or to the end, e.g.
            // "(01)12345678901234(10)AB" gives 01 and 10.
            var close = text.IndexOf(')', position);
            if (close < 0)
                return null;
            var ai = text[(position + 1)..close];
            var next = text.IndexOf('(', close);
            var value = next < 0 ? text[(close + 1)..] : text[(close + 1)..next];
            if (!IsValid(ai, value))
                return null;
            // A repeated AI keeps its last value.
            elements[ai] = value;
            position = next < 0 ? text.Length : next;
        }
        return elements;
    }

    private static Dictionary<string, string>? ParseRaw(string text)
    {
        var elements = new Dictionary<string, string>();
        var position = 0;
        while (position < text.Length)
        {
            if (text[position] == GroupSeparator)
            {
                position++;
                continue;
            }
            // A single character left over cannot be an AI, so the code is rejected.
            if (position + 2 > text.Length)
                return null;

            var ai = text.Substring(position, 2);
            position += 2;
            string value;
            // E.g. in "0012345678901234567810AB", 00 takes 18 digits, then 10 takes "AB" up to the
            // end.
            if (FixedLengthAis.TryGetValue(ai, out var length))
            {
                if (position + length > text.Length)
                    return null;
                value = text.Substring(position, length);
                position += length;
            }
            else if (VariableLengthAis.ContainsKey(ai))
            {
                var end = text.IndexOf(GroupSeparator, position);
                if (end < 0)
                    end = text.Length;
                value = text[position..end];
                position = end;
            }
            else
            {
                // An unknown AI has no known length, so the rest cannot be split and the whole
                // code is rejected.
                return null;
            }

            if (!IsValid(ai, value))
                return null;
            elements[ai] = value;
        }
        return elements;
    }

    private static bool IsValid(string ai, string value)
    {
        // Fixed-length values must be exactly that many ASCII digits, and variable ones 1 to the
        // maximum characters. AIs in neither table fail, which is how bracketed text rejects
        // unknown AIs.
        if (FixedLengthAis.TryGetValue(ai, out var length))
            return value.Length == length && value.All(char.IsAsciiDigit);
        if (VariableLengthAis.TryGetValue(ai, out var maxLength))
            return value.Length > 0 && value.Length <= maxLength;
        return false;
    }
}
