using Xunit;

public class DashboardTests
{
    [Fact]
    public void PriceAlertFiresAtOrBeyondItsLimitsAndNotBetweenThem()
    {
        AlertRule rule = new AlertRule("ACC", "GOLD");
        rule.SetThresholds(10f, 50f, AlertKind.NoAction);
        Assert.True(rule.CheckValue(10f));
        Assert.True(rule.CheckValue(4f));
        Assert.True(rule.CheckValue(50f));
        Assert.True(rule.CheckValue(61f));
        Assert.False(rule.CheckValue(30f));
    }

    [Fact]
    public void PriceAlertLimitOfZeroSwitchesThatSideOff()
    {
        AlertRule rule = new AlertRule("ACC", "GOLD");
        rule.SetThresholds(0f, 50f, AlertKind.NoAction);
        Assert.False(rule.CheckValue(1f));
        Assert.True(rule.CheckValue(50f));
        rule.SetThresholds(10f, 0f, AlertKind.NoAction);
        Assert.False(rule.CheckValue(1000f));
        Assert.True(rule.CheckValue(10f));
    }
}
