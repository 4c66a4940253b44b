/*
 * Describes how a terminal is set up: its type, template, location, series, grader and component
 * and finished-product locations. It has four print jobs: document, pallet label, export pallet
 * label and packaging label. Each job has a printer name, a report, a copy count and an optional
 * terminal whose printer it uses.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class Terminal : BaseDbEntity
    {
        public string Name { get; set; } = string.Empty;
        public string Code { get; set; } = string.Empty;
        public bool Active { get; set; }
        /// <summary>
        /// Every print job repeats the same four fields. A job's printer terminal id points to
        /// another Terminal row, so the entity refers to itself.
        /// </summary>
        public Guid? DocumentPrinterTerminalId { get; set; }
        public string DocumentPrinter { get; set; } = string.Empty;
        public string DocumentReport { get; set; } = string.Empty;
        /// <summary>
        /// Each copy count starts at 1 for a new instance.
        /// </summary>
        public int DocumentNumCopies { get; set; } = 1;
        public Guid? PalletLabelPrinterTerminalId { get; set; }
        public string PalletLabelPrinter { get; set; } = string.Empty;
        public string PalletLabelReport { get; set; } = string.Empty;
        public int PalletLabelNumCopies { get; set; } = 1;
        public Guid? ExpPalletLabelPrinterTerminalId { get; set; }
        public string ExpPalletLabelPrinter { get; set; } = string.Empty;
        public string ExpPalletLabelReport { get; set; } = string.Empty;
        public int ExpPalletLabelNumCopies { get; set; } = 1;
        public Guid? PackagingLabelPrinterTerminalId { get; set; }
        public string PackagingLabelPrinter { get; set; } = string.Empty;
        public string PackagingLabelReport { get; set; } = string.Empty;
        public int PackagingLabelNumCopies { get; set; } = 1;
        public Guid? TerminalTemplateId { get; set; }
        public Guid? TerminalTypeId { get; set; }
        public Guid? LocationId { get; set; }
        public Guid? SeriesId { get; set; }
        public Guid? EggGraderId { get; set; }
        public Guid? ComponentLocationId { get; set; }
        public Guid? FinishedProductLocationId { get; set; }

        public Location Location { get; set; }
        public Series Series { get; set; }
        public EggGrader EggGrader { get; set; }
        public Location ComponentLocation { get; set; }
        public Location FinishedProductLocation { get; set; }
        public TerminalTemplate TerminalTemplate { get; set; }
        public TerminalType TerminalType { get; set; }

        /// <summary>
        /// The printers listed for this terminal, kept as separate TerminalPrinter rows.
        /// </summary>
        public List<TerminalPrinter> TerminalPrinters { get; set; }
        /// <summary>
        /// Navigations for the four printer terminal ids above; each leads back to a Terminal.
        /// </summary>
        public Terminal DocumentPrinterTerminal { get; set; }
        public Terminal PalletLabelPrinterTerminal { get; set; }
        public Terminal ExpPalletLabelPrinterTerminal { get; set; }
        public Terminal PackagingLabelPrinterTerminal { get; set; }
    }
}
