namespace NationalInstruments.PackageBuilder.Engine.Tests;

public class SolutionTests
{
    [Fact]
    public void NewSolutionIsNamedAndHasNoSaveLocation()
    {
        using var engine = new EngineFixture();
        var provider = engine.Resolve<ISolutionProvider>();

        provider.NewSolution();

        Assert.Equal(PublicStrings.NewSolutionName, provider.Solution.Name);
        Assert.False(provider.HasSaveLocation);
    }
}
