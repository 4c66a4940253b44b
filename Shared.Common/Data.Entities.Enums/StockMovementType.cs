/*
 * Lists the kinds of stock movement, from receipts to production consumption.
 */
namespace Data.Entities.Enums;

public enum StockMovementType
{
    Receipt,
	Issue,
	Transfer,
	Adjustment,
	UsePackaging,
	ReturnPackaging,
	Scrap,
	QualityHold,
	QualityRelease,
	Transport,
	ProductionConsumption
};
