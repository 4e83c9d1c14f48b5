using Xunit;

public class LauncherRunTests
{
    [Fact]
    public void RefusedLicenceRunsEveryPhaseButNeverLaunches()
    {
        TestRoot root = new TestRoot();
        string output = root.Run();
        Assert.Contains("[FSM] Application.Done", output);
        Assert.Contains("Error LaunchApplication: ", output);
        Assert.DoesNotContain("App Launched", output);
        Assert.Contains("[FSM] Launch.4", output);
        Assert.DoesNotContain("[FSM] Error", output);
    }
}
