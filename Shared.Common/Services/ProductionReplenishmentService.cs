/*
 * Builds the list of materials a production run draws on, each paired with the stock available at
 * the run's origin location. Egg supplies that feed the grader's tracks come first and resolve to
 * a single raw-egg grade A product. Then the packing-material lines of each active product's BOM,
 * current packaging and next packaging are added, scaled by the planned quantity. Entries are
 * merged by product id, so each product appears once, with its stock summed from a dictionary
 * built once per call. For a whole run, products that have stock but no demand are appended as
 * not-required entries. HasNecessaryReplenishmentsAsync reduces this list to a yes/no stock check.
 */
using Shared.Common.Entities;
using Shared.Common.Enums;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Interfaces;

namespace Shared.Common.Services;

public class ProductionReplenishmentService
{
    /// <summary>
    /// The three injected services are the only data sources; the class keeps no state between
    /// calls.
    /// </summary>
    private readonly IInventoryService _inventoryService;
    private readonly IProductService _productService;
    private readonly IProductTypeService _productTypeService;
    public ProductionReplenishmentService(
      IInventoryService inventoryService,
      IProductService productService,
      IProductTypeService productTypeService
    )
    {
        _inventoryService = inventoryService;
        _productService = productService;
        _productTypeService = productTypeService;
    }

    /// <summary>
    /// Returns true only when every entry has Stock above zero; Quantity is not compared, so 1 in
    /// stock against a need of 1000 still passes, and an empty list also gives true.
    /// </summary>
    public async Task<bool> HasNecessaryReplenishmentsAsync(
      ProductionRunModel productionRunModel,
      Guid? productionRunProductId = null,
      bool includeNextPackaging = false
    ) => (await CalculateReplenishmentsAsync(productionRunModel, productionRunProductId, includeNextPackaging)).All(r => r.Stock > 0);

    /// <summary>
    /// Throws when the grader is missing, it has no track mappings, or productionRunProductId
    /// matches no product; passing an id limits tracks, products and the not-required extras to
    /// that one product.
    /// </summary>
    public async Task<List<ProductionReplenishmentModel>> CalculateReplenishmentsAsync(
      ProductionRunModel productionRunModel,
      Guid? productionRunProductId = null,
      bool includeNextPackaging = false
    )
    {
        if (productionRunModel.EggGrader == null)
        {
            throw new ArgumentException("ProductionRunModel must have an EggGrader defined.");
        }

        // Starts with every track key of the grader; these keys are matched against each supply's
        // tracks below.
        var tracks = productionRunModel.EggGrader.TrackLaneMappings.Select(kvp => kvp.Key).ToList();

        if (!tracks.Any())
        {
            throw new Exception("EggGrader does not have any TrackGroupLaneMappings defined.");
        }

        if (productionRunProductId != null)
        {
            var productionRunProduct = productionRunModel.ProductionRunProducts.FirstOrDefault(prp => prp.Id == productionRunProductId);
            if (productionRunProduct == null)
            {
                throw new ArgumentException("ProductionRunProduct with the specified ID not found in ProductionRunModel.");
            }

            // Keeps only tracks whose lanes overlap the product's lanes; with T1 mapped to lanes
            // [1,2] and T2 to [3,4], a product on lane [2] keeps only T1, and no overlap leaves no
            // tracks, so no egg supply matches.
            tracks = productionRunModel.EggGrader.TrackLaneMappings
              .Where(kvp => kvp.Value.Intersect(productionRunProduct.Lanes).Any())
              .Select(kvp => kvp.Key)
              .ToList();
        }

        var productTypes = await _productTypeService.GetAllAsync();
        // First throws InvalidOperationException when no product type has the code "rawegg".
        var rawEggProductType = productTypes.First(pt => pt.Code == "rawegg");

        var replenishments = new List<ProductionReplenishmentModel>();
        // When the run has no origin location, a null LocationId goes into the filter.
        var stockLevelFilter = new InventoryFilter
        {
            LocationId = productionRunModel.OriginLocation?.Id,
        };
        var allStockLevels = await _inventoryService.GetStockLevelsAsync(stockLevelFilter);
        // Stock levels with nothing available are dropped, so every group is non-empty; Id!.Value
        // throws if a stock level's product has no id.
        Dictionary<Guid, List<StockLevel>> availableStockLevelsByProduct = allStockLevels
            .Where(sl => sl.Available > 0)
            .GroupBy(sl => sl.Product.Id!.Value)
            .ToDictionary(g => g.Key, g => g.ToList());

        foreach (var productionRunSupply in productionRunModel.ProductionRunSupplies)
        {
            // A supply counts only when it feeds at least one of the selected tracks.
            if (productionRunSupply.Tracks.Intersect(tracks).Any())
            {
                // Accumulator infeeds are skipped and produce no entry.
                if (productionRunSupply.InfeedTypeCode == InfeedTypeCode.Accumulator)
                {
                    continue;
                }

                // The filter asks for raw-egg products of grade A from this supply's production
                // system; a null EggProductionSystemId throws here.
                var filter = new ProductFilter
                {
                    ProductTypeIds = [rawEggProductType.Id!.Value],
                    EggGradeId = EggGrade.AId,
                    EggProductionSystemIds = [productionRunSupply.EggProductionSystemId!.Value],
                };
                var products = await _productService.GetAllAsync(filter, ["ProductType"]);

                // When no product or several products match, the supply adds nothing.
                if (products.Count != 1)
                {
                    continue;
                }

                var product = products.First();
                // Linear lookup by product id merges supplies that resolve to the same egg product
                // into one entry.
                var replenishment = replenishments.FirstOrDefault(r => r.Product.Id == product.Id);

                if (replenishment == null)
                {
                    replenishment = new ProductionReplenishmentModel
                    {
                        IsRequired = true,
                        Product = product,
                        Quantity = 0,
                        Stock = 0
                    };

                    // Stock is summed only when the entry is created, so a product reached again
                    // later is not counted twice; levels of 30 and 20 give Stock 50 and two lines,
                    // each pointing back to its parent.
                    foreach (var stockLevel in availableStockLevelsByProduct.GetValueOrDefault(replenishment.Product.Id!.Value, []))
                    {
                        replenishment.Stock += stockLevel.Available;
                        var replenishmentLine = new ProductionReplenishmentLineModel
                        {
                            Parent = replenishment,
                            StockLevel = stockLevel
                        };
                        replenishment.Lines.Add(replenishmentLine);
                    }

                    replenishments.Add(replenishment);
                }

                replenishment.Quantity += 0;
            }
        }

        // Only active products are used; an inactive product whose id is passed ends with an empty
        // list here and adds no packing material.
        var productionRunProducts = productionRunModel.ActiveProductionRunProducts.ToList();

        if (productionRunProductId != null)
        {
            productionRunProducts = [.. productionRunProducts.Where(prp => prp.Id == productionRunProductId)];
        }

        foreach (var productionRunProduct in productionRunProducts)
        {
            // A product without a Product, BOM or ProductPackaging is skipped whole, including its
            // next packaging.
            if (productionRunProduct.Product != null && productionRunProduct.BOM != null && productionRunProduct.ProductPackaging != null)
            {
                if (productionRunProduct.BOM.Lines != null && productionRunProduct.BOM.Lines.Count > 0)
                {
                    foreach (var bomLine in productionRunProduct.BOM.Lines)
                    {
                        // Only packing-material components are tracked; every other BOM component
                        // type is ignored.
                        if (bomLine.Product.ProductType.Code != "packingmaterial")
                        {
                            continue;
                        }

                        // Merges with any entry already made for an egg supply or an earlier
                        // product, so demand for shared material adds up in one entry.
                        var replenishment = replenishments.FirstOrDefault(r => r.Product.Id == bomLine.Product.Id);

                        if (replenishment == null)
                        {
                            replenishment = new ProductionReplenishmentModel
                            {
                                IsRequired = true,
                                Product = bomLine.Product,
                                Quantity = 0,
                                Stock = 0
                            };

                            foreach (var stockLevel in availableStockLevelsByProduct.GetValueOrDefault(replenishment.Product.Id!.Value, []))
                            {
                                replenishment.Stock += stockLevel.Available;
                                var replenishmentLine = new ProductionReplenishmentLineModel
                                {
                                    Parent = replenishment,
                                    StockLevel = stockLevel
                                };
                                replenishment.Lines.Add(replenishmentLine);
                            }

                            replenishments.Add(replenishment);
                        }

                        // Demand scales with the plan; a BOM quantity of 2 with PlannedQuantity
                        // 500 adds 1000, on top of any amount added earlier for the same product.
                        replenishment.Quantity += bomLine.ProductQuantity * productionRunProduct.PlannedQuantity;
                    }
                }


                // Packaging lines follow the same merge and stock rules as BOM lines, multiplied
                // by each line's Quantity.
                if(productionRunProduct.ProductPackaging.ProductPackagingLines != null&&productionRunProduct.ProductPackaging.ProductPackagingLines.Count > 0)
                {
                    foreach (var packagingLine in productionRunProduct.ProductPackaging.ProductPackagingLines)
                    {
                        if (packagingLine.Product.ProductType.Code != "packingmaterial")
                        {
                            continue;
                        }

                        var replenishment = replenishments.FirstOrDefault(r => r.Product.Id == packagingLine.Product.Id);

                        if (replenishment == null)
                        {
                            replenishment = new ProductionReplenishmentModel
                            {
                                IsRequired = true,
                                Product = packagingLine.Product,
                                Quantity = 0,
                                Stock = 0
                            };

                            foreach (var stockLevel in availableStockLevelsByProduct.GetValueOrDefault(replenishment.Product.Id!.Value, []))
                            {
                                replenishment.Stock += stockLevel.Available;
                                var replenishmentLine = new ProductionReplenishmentLineModel
                                {
                                    Parent = replenishment,
                                    StockLevel = stockLevel
                                };
                                replenishment.Lines.Add(replenishmentLine);
                            }

                            replenishments.Add(replenishment);
                        }

                        replenishment.Quantity += packagingLine.Quantity * productionRunProduct.PlannedQuantity;
                    }
                }

                // Next packaging counts on every whole-run calculation, but for a single product
                // only when includeNextPackaging is set.
                if(productionRunProductId == null || includeNextPackaging)
                {
                    // All three null and empty checks must pass; a missing next packaging adds
                    // nothing and raises no error.
                    if (productionRunProduct.NextProductPackaging != null&&productionRunProduct.NextProductPackaging.ProductPackagingLines != null && productionRunProduct.NextProductPackaging.ProductPackagingLines.Count > 0)
                    {
                        foreach (var packagingLine in productionRunProduct.NextProductPackaging.ProductPackagingLines)
                        {
                            if (packagingLine.Product.ProductType.Code != "packingmaterial")
                            {
                                continue;
                            }

                            var replenishment = replenishments.FirstOrDefault(r => r.Product.Id == packagingLine.Product.Id);

                            if (replenishment == null)
                            {
                                replenishment = new ProductionReplenishmentModel
                                {
                                    IsRequired = true,
                                    Product = packagingLine.Product,
                                    Quantity = 0,
                                    Stock = 0
                                };

                                foreach (var stockLevel in availableStockLevelsByProduct.GetValueOrDefault(replenishment.Product.Id!.Value, []))
                                {
                                    replenishment.Stock += stockLevel.Available;
                                    var replenishmentLine = new ProductionReplenishmentLineModel
                                    {
                                        Parent = replenishment,
                                        StockLevel = stockLevel
                                    };
                                    replenishment.Lines.Add(replenishmentLine);
                                }

                                replenishments.Add(replenishment);
                            }

                            // Adds to an entry that current packaging or the BOM may already have
                            // raised for the same material.
                            replenishment.Quantity += packagingLine.Quantity * productionRunProduct.PlannedQuantity;
                        }
                    }
                }
            }
        }

        // Only a whole-run calculation lists unrequested stock, so a single-product result holds
        // just what that product uses.
        if (productionRunProductId == null)
        {
            // The set holds every id already in the list, so each product with available stock is
            // added at most once.
            var productIdsWithRequests = new HashSet<Guid>(replenishments.Select(r => r.Product.Id!.Value));

            foreach (var kvp in availableStockLevelsByProduct)
            {
                var productId = kvp.Key;
                var stockLevels = kvp.Value;
                if (!productIdsWithRequests.Contains(productId) && stockLevels.Count > 0)
                {
                    // Any stock level in the group can supply the product, since all share the
                    // same product id.
                    var product = stockLevels.First().Product;
                    // IsRequired false and Quantity 0 mark stock shown for information; Stock sums
                    // every available amount, e.g. 12 and 8 give 20.
                    var newRequest = new ProductionReplenishmentModel
                    {
                        IsRequired = false,
                        Product = product,
                        Quantity = 0,
                        Stock = stockLevels.Sum(sl => sl.Available)
                    };
                    foreach (var stockLevel in stockLevels)
                    {
                        newRequest.Lines.Add(
                          new ProductionReplenishmentLineModel
                          {
                              Parent = newRequest,
                              StockLevel = stockLevel
                          }
                        );
                    }
                    replenishments.Add(newRequest);
                }
            }
        }
        // Entry order is egg supplies, then packing material in the order it was first met, then
        // unrequested stock in dictionary order.
        return replenishments;
    }
}
