using Shared.Common.Util;

namespace Shared.Tests.Common;

// Factors are relative to the category's reference unit (quantity / source * target).
public class UomConverterTests
{
    [Fact]
    public void ConvertsThroughTheReferenceUnit() =>
        Assert.Equal(1500m, UOMConverter.Convert(3m, 2m, 1000m)); // 3 half-kilos (2 per kg) => 1500 g (1000 per kg)

    [Theory]
    [InlineData(1, 3, 1, 2, 0.33)]
    [InlineData(1, 3, 1, 4, 0.3333)]
    [InlineData(0.125, 1, 1, 2, 0.12)] // midpoint to even: decimal.Round's default
    public void RoundsToTheGivenDecimals(decimal quantity, decimal source, decimal target, int decimals, decimal expected) =>
        Assert.Equal(expected, UOMConverter.Convert(quantity, source, target, decimals));

    [Fact]
    public void WithoutDecimalsDoesNotRound() =>
        Assert.Equal(1m / 3m, UOMConverter.Convert(1m, 3m, 1m));

    [Fact]
    public void ZeroSourceFactorThrows() =>
        Assert.Throws<DivideByZeroException>(() => UOMConverter.Convert(1m, 0m, 1m, 2));
}
