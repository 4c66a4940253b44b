/*
 * Wraps a Terminal entity in an observable model for data binding: every property reads from the
 * wrapped entity and writes back through SetProperty, which updates the entity and raises a change
 * notification. Each navigation setter, such as Location, Series or TerminalType, also sets its
 * matching private id property, so the object and its foreign key stay in step. Setting
 * TerminalType also raises notifications for the capability flags, which are computed from the
 * type's Code. Copy-count getters never report less than one. IsConnected is the only state kept
 * on the model rather than on the entity.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Shared.Common.Entities;


namespace Shared.Common.Models;


public partial class TerminalModel : BaseEntityModel<Terminal, TerminalModel>, IFactory<Terminal, TerminalModel>
{

	/// <summary>
	/// Wraps a fresh Terminal, so a model created without arguments starts from the entity's
	/// default values and is filled in through the setters.
	/// </summary>
	public TerminalModel() : this(new Terminal())
	{
	}

	public TerminalModel(Terminal terminal) : base(terminal)
	{
	}

	/// <summary>
	/// Satisfies IFactory, so generic code can build a model from an entity without calling a
	/// constructor directly.
	/// </summary>
	public static TerminalModel New(Terminal e) => new(e);

	
	/// <summary>
	/// The id has no setter on the model and is always read from the entity.
	/// </summary>
	public Guid? Id => _entity.Id;

	    
    public string Name
    {
        get => _entity.Name;
        set => SetProperty(_entity.Name, value, _entity, (t, n) => t.Name = n);
    }

    public string Code
    {
        get => _entity.Code;
        set => SetProperty(_entity.Code, value, _entity, (t, n) => t.Code = n);
    }


    public string DocumentPrinter
    {
        get => _entity.DocumentPrinter;
        set => SetProperty(_entity.DocumentPrinter, value, _entity, (t, n) => t.DocumentPrinter = n);
    }

    public Guid? DocumentPrinterTerminalId
    {
        get => _entity.DocumentPrinterTerminalId;
        // Private setter: only the DocumentPrinterTerminal setter assigns it, so the id cannot
        // drift from the selected printer terminal.
        private set => SetProperty(_entity.DocumentPrinterTerminalId, value, _entity, (t, n) => t.DocumentPrinterTerminalId = n);
    }
    
    public string DocumentReport
    {
        get => _entity.DocumentReport;
        set => SetProperty(_entity.DocumentReport, value, _entity, (t, n) => t.DocumentReport = n);
    }
    
    public int DocumentNumCopies
    {
        // Clamped on read only. A stored 0 or -3 reads as 1, and a stored 2 reads as 2. The setter
        // stores the raw value, so assigning 0 stores 0 but reads back as 1.
        get => Math.Max(1, _entity.DocumentNumCopies);
        set => SetProperty(_entity.DocumentNumCopies, value, _entity, (t, n) => t.DocumentNumCopies = n);
    }

    public string PalletLabelPrinter
    {
        get => _entity.PalletLabelPrinter;
        set => SetProperty(_entity.PalletLabelPrinter, value, _entity, (t, n) => t.PalletLabelPrinter = n);
    }

    public Guid? PalletLabelPrinterTerminalId
    {
        get => _entity.PalletLabelPrinterTerminalId;
        private set => SetProperty(_entity.PalletLabelPrinterTerminalId, value, _entity, (t, n) => t.PalletLabelPrinterTerminalId = n);
    }
    
    public string PalletLabelReport
    {
        get => _entity.PalletLabelReport;
        set => SetProperty(_entity.PalletLabelReport, value, _entity, (t, n) => t.PalletLabelReport = n);
    }
    
    public int PalletLabelNumCopies
    {
        // Same clamp as DocumentNumCopies: a stored value below 1 reads as 1.
        get => Math.Max(1, _entity.PalletLabelNumCopies);
        set => SetProperty(_entity.PalletLabelNumCopies, value, _entity, (t, n) => t.PalletLabelNumCopies = n);
    }
    
    public string ExpPalletLabelPrinter
    {
        get => _entity.ExpPalletLabelPrinter;
        set => SetProperty(_entity.ExpPalletLabelPrinter, value, _entity, (t, n) => t.ExpPalletLabelPrinter = n);
    }

    public Guid? ExpPalletLabelPrinterTerminalId
    {
        get => _entity.ExpPalletLabelPrinterTerminalId;
        private set => SetProperty(_entity.ExpPalletLabelPrinterTerminalId, value, _entity, (t, n) => t.ExpPalletLabelPrinterTerminalId = n);
    }
    
    public string ExpPalletLabelReport
    {
        get => _entity.ExpPalletLabelReport;
        set => SetProperty(_entity.ExpPalletLabelReport, value, _entity, (t, n) => t.ExpPalletLabelReport = n);
    }
    
    public int ExpPalletLabelNumCopies
    {
        // Same clamp to at least one copy on read.
        get => Math.Max(1, _entity.ExpPalletLabelNumCopies);
        set => SetProperty(_entity.ExpPalletLabelNumCopies, value, _entity, (t, n) => t.ExpPalletLabelNumCopies = n);
    }
    
    public string PackagingLabelPrinter
    {
        get => _entity.PackagingLabelPrinter;
        set => SetProperty(_entity.PackagingLabelPrinter, value, _entity, (t, n) => t.PackagingLabelPrinter = n);
    }

    public Guid? PackagingLabelPrinterTerminalId
    {
        get => _entity.PackagingLabelPrinterTerminalId;
        private set => SetProperty(_entity.PackagingLabelPrinterTerminalId, value, _entity, (t, n) => t.PackagingLabelPrinterTerminalId = n);
    }
    
    public string PackagingLabelReport
    {
        get => _entity.PackagingLabelReport;
        set => SetProperty(_entity.PackagingLabelReport, value, _entity, (t, n) => t.PackagingLabelReport = n);
    }
    
    public int PackagingLabelNumCopies
    {
        // Same clamp to at least one copy on read.
        get => Math.Max(1, _entity.PackagingLabelNumCopies);
        set => SetProperty(_entity.PackagingLabelNumCopies, value, _entity, (t, n) => t.PackagingLabelNumCopies = n);
    }

    /// <summary>
    /// These id properties all have private setters. Each is assigned only from its navigation
    /// property's setter below, which keeps id and object consistent.
    /// </summary>
    public Guid? LocationId
    {
        get => _entity.LocationId;
        private set => SetProperty(_entity.LocationId, value, _entity, (t, n) => t.LocationId = n);
    }
    
    public Guid? SeriesId
    {
        get => _entity.SeriesId;
        private set => SetProperty(_entity.SeriesId, value, _entity, (t, n) => t.SeriesId = n);
    }
    
    public Guid? EggGraderId
    {
        get => _entity.EggGraderId;
        private set => SetProperty(_entity.EggGraderId, value, _entity, (t, n) => t.EggGraderId = n);
    }
    
    public Guid? ComponentLocationId
    {
        get => _entity.ComponentLocationId;
        private set => SetProperty(_entity.ComponentLocationId, value, _entity, (t, n) => t.ComponentLocationId = n);
    }
    
    public Guid? FinishedProductLocationId
    {
        get => _entity.FinishedProductLocationId;
        private set => SetProperty(_entity.FinishedProductLocationId, value, _entity, (t, n) => t.FinishedProductLocationId = n);
    }

    public Guid? TerminalTemplateId
    {
        get => _entity.TerminalTemplateId;
        private set => SetProperty(_entity.TerminalTemplateId, value, _entity, (t, n) => t.TerminalTemplateId = n);
    }
    
    public Guid? TerminalTypeId
    {
        get => _entity.TerminalTypeId;
        private set => SetProperty(_entity.TerminalTypeId, value, _entity, (t, n) => t.TerminalTypeId = n);
    }

    /// <summary>
    /// Read straight from the entity with no derived logic, unlike the capability flags further
    /// down.
    /// </summary>
    public bool Active
    {
        get => _entity.Active;
        set => SetProperty(_entity.Active, value, _entity, (t, n) => t.Active = n);
    }

	public Location? Location
	{
		get => _entity.Location;
		set
		{
			// The object is written before the id. Assigning null clears both, because value?.Id
			// yields null.
			SetProperty(_entity.Location, value, _entity, (u, n) => u.Location = n);
			LocationId = value?.Id;
		}
	}


	public Series? Series
	{
		get => _entity.Series;
		set
		{
			// Keeps SeriesId in step with the object, so RequiresSeries checks can rely on either.
			SetProperty(_entity.Series, value, _entity, (u, n) => u.Series = n);
			SeriesId = value?.Id;
		}
	}
	
	public EggGrader? EggGrader
	{
		get => _entity.EggGrader;
		set
		{
			// Same pattern: the object is stored, then its id, which becomes null when the object
			// is null.
			SetProperty(_entity.EggGrader, value, _entity, (u, n) => u.EggGrader = n);
			EggGraderId = value?.Id;
		}
	}
	
	public Location? ComponentLocation
	{
		get => _entity.ComponentLocation;
		set
		{
			// Holds a second Location reference, separate from Location and
			// FinishedProductLocation, each with its own id.
			SetProperty(_entity.ComponentLocation, value, _entity, (u, n) => u.ComponentLocation = n);
			ComponentLocationId = value?.Id;
		}
	}
	
	public Location? FinishedProductLocation
	{
		get => _entity.FinishedProductLocation;
		set
		{
			SetProperty(_entity.FinishedProductLocation, value, _entity, (u, n) => u.FinishedProductLocation = n);
			FinishedProductLocationId = value?.Id;
		}
	}

	public Terminal? DocumentPrinterTerminal
	{
		get => _entity.DocumentPrinterTerminal;
		set
		{
			// The document printer is another Terminal. Selecting one records its id on this
			// terminal.
			SetProperty(_entity.DocumentPrinterTerminal, value, _entity, (u, n) => u.DocumentPrinterTerminal = n);
			DocumentPrinterTerminalId = value?.Id;
		}
	}
	
	public Terminal? PalletLabelPrinterTerminal
	{
		get => _entity.PalletLabelPrinterTerminal;
		set
		{
			// Same pairing as the document printer: the object is stored and its id is copied into
			// PalletLabelPrinterTerminalId.
			SetProperty(_entity.PalletLabelPrinterTerminal, value, _entity, (u, n) => u.PalletLabelPrinterTerminal = n);
			PalletLabelPrinterTerminalId = value?.Id;
		}
	}
	
	public Terminal? PackagingLabelPrinterTerminal
	{
		get => _entity.PackagingLabelPrinterTerminal;
		set
		{
			SetProperty(_entity.PackagingLabelPrinterTerminal, value, _entity, (u, n) => u.PackagingLabelPrinterTerminal = n);
			PackagingLabelPrinterTerminalId = value?.Id;
		}
	}
	
	public TerminalTemplate? TerminalTemplate
	{
		get => _entity.TerminalTemplate;
		set
		{
			// Keeps TerminalTemplateId matched to the chosen template, or null when it is cleared.
			SetProperty(_entity.TerminalTemplate, value, _entity, (u, n) => u.TerminalTemplate = n);
			TerminalTemplateId = value?.Id;
		}
	}
	
	public TerminalType? TerminalType
	{
		get => _entity.TerminalType;
		set
		{
			SetProperty(_entity.TerminalType, value, _entity, (u, n) => u.TerminalType = n);
			TerminalTypeId = value?.Id;
			// The flags below are computed from TerminalType.Code and have no setters of their
			// own. Without these calls, bound views would not refresh them. They are raised on
			// every assignment, even when the type did not change.
			OnPropertyChanged(nameof(RequiresLocation));
			OnPropertyChanged(nameof(SupportsTerminalTemplates));
			OnPropertyChanged(nameof(RequiresSeries));
			OnPropertyChanged(nameof(SupportsTouchInterface));
			OnPropertyChanged(nameof(IsHandheld));
		}
	}

	/// <summary>
	/// When TerminalType is null, Code is null, so this check is false. For example, a "fixed" or
	/// "eggHouse" type gives true, while "handheld" gives false.
	/// </summary>
	public bool RequiresLocation => TerminalType?.Code == "fixed" || TerminalType?.Code == "eggHouse";

	/// <summary>
	/// Uses the same two codes as RequiresLocation, so both flags always agree.
	/// </summary>
	public bool SupportsTerminalTemplates => TerminalType?.Code == "fixed" || TerminalType?.Code == "eggHouse";
	
	/// <summary>
	/// This is a negated check, so a null TerminalType makes it true: a terminal with no type still
	/// requires a series. Only "printServer" gives false.
	/// </summary>
	public bool RequiresSeries => TerminalType?.Code != "printServer";

	/// <summary>
	/// Uses the same two codes as RequiresLocation and SupportsTerminalTemplates.
	/// </summary>
	public bool SupportsTouchInterface => TerminalType?.Code == "fixed" || TerminalType?.Code == "eggHouse";

	/// <summary>
	/// True only for the "handheld" code. A null type gives false.
	/// </summary>
	public bool IsHandheld => TerminalType?.Code == "handheld";

	/// <summary>
	/// [ObservableProperty] generates an IsConnected property with change notification around this
	/// field. The value lives only on the model and is not written to the wrapped Terminal.
	/// </summary>
	[ObservableProperty] public bool isConnected;
}
