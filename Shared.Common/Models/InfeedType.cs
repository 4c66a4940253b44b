/*
 * Fixed set of infeed types, each pairing an enum code with a display name; the list is built
 * once, sorted by name, and searched by code.
 */
using Shared.Common.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Shared.Common.Models
{
    public class InfeedType
    {
        public InfeedTypeCode Code { get; }
        public string Name { get; }

        private InfeedType(InfeedTypeCode code, string name)
        {
            Code = code;
            Name = name;
        }

        public static readonly InfeedType Accumulator = new(InfeedTypeCode.Accumulator, "Acumulador");
        public static readonly InfeedType Loader = new(InfeedTypeCode.Loader, "Loader");

        /// <summary>
        /// Declared after Accumulator and Loader because static fields initialize in text order, so
        /// moving this line above them would fill the list with nulls; sorting puts "Acumulador"
        /// before "Loader".
        /// </summary>
        private static readonly List<InfeedType> _all = new[] { Accumulator, Loader }
            .OrderBy(x => x.Name)
            .ToList();

        public static List<InfeedType> List() => _all;

        /// <summary>
        /// An unknown code throws ArgumentException instead of returning null.
        /// </summary>
        public static InfeedType FromCode(InfeedTypeCode code) =>
            List().FirstOrDefault(x => x.Code == code) ??
            throw new ArgumentException($"Invalid code: {code}");
    }
}
