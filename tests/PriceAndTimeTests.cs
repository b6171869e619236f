using Xunit;

/// <summary>The price formulas of GermanTownHelper and the time formats of TimeHelper, on the loaded balancing.</summary>
public class PriceAndTimeTests
{
    [Fact]
    public void PricesFollowTheBalancing()
    {
        Play.ToVillage();
        // boost = ceil((t/60)^1.2), kept within the hard cost range 1..50
        Assert.Equal(1, GermanTownHelper.GetBoostCostForProduction(0));
        Assert.Equal(16, GermanTownHelper.GetBoostCostForProduction(600));
        Assert.Equal(50, GermanTownHelper.GetBoostCostForProduction(36000));
        // a good costs its time plus its inputs: bread 1 + flour (1 + 2 wheat of 1)
        Producable bread = GameMaster.Instance.Balancing.all_events_and_goods["bread"];
        Assert.Equal(4, GermanTownHelper.GetHardCostFromGood(bread));
        Assert.Equal(20, GermanTownHelper.GetSalvageCost(bread));
        Assert.Equal(30, GermanTownHelper.GetSoftFromHard(3));
        Assert.Equal(2, GermanTownHelper.GetHardFromSoft(5));
        Assert.Equal(10, GermanTownHelper.GetHardFromSoft(95));
    }

    [Fact]
    public void TimesAreWrittenWithTheLocalisedUnits()
    {
        Play.ToVillage();
        Assert.Equal("1h 2m 5s", TimeHelper.GetHourMinuteTimeString(3725));
        Assert.Equal("1h 2m ", TimeHelper.GetHourMinuteTimeString(3725, false));
        Assert.Equal("0s", TimeHelper.GetHourMinuteTimeString(0));
        Assert.Equal("1 days 1 hours ", TimeHelper.GetDaysHoursTimeString(90000));
        Assert.Equal("0h", TimeHelper.GetDaysHoursTimeString(1800));
        // rounded up to the next hour, days counted in: 25 hours
        Assert.Equal("26h", TimeHelper.GetNearestHourMinuteTimeString(90000));
    }
}
