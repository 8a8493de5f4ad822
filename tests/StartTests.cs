/*
 * Runs the Example program's entry point in this process against solution files saved through
 * EngineFixture, and checks the exit codes and the text written to the logs. Each test builds and
 * saves a solution, then disposes the fixture before any start runs. Each start is then called
 * with a solution path, an action name and an override for the internal log path.
 */
using System.Reflection;

namespace NationalInstruments.PackageBuilder.Engine.Tests;

/// <summary>
/// Runs the example start in this process, as the README starts it.
/// </summary>
public class StartTests
{
    // Run off xunit's synchronization context, as a console start has none. The start's folder
    // is left in the temp folder: its logger may still be closing files there.
    private static int Start(params string[] args) =>
        Task.Run(() => (int)Assembly.Load("Example").EntryPoint.Invoke(null, new object[] { args })).Result;

    /// <summary>
    /// One saved solution is started five ways: as saved, as a missing path, with a log path that
    /// cannot be created, as a file that is not a solution, and with an unknown action. Most runs
    /// share one internal log, so each read also sees the text of the runs before it.
    /// </summary>
    [Fact]
    public void StartOpensRunsSavesAndExitsWithTheExitCode()
    {
        string solutionFile;
        using (var engine = new EngineFixture())
        {
            var provider = engine.Resolve<ISolutionProvider>();
            provider.NewSolution(true);
            solutionFile = Path.Combine(Directory.CreateTempSubdirectory("engine-start-").FullName, "start.pbs");
            Assert.True(provider.TrySaveSolution(solutionFile, out _));
        }
        var internalLog = Path.Combine(Path.GetDirectoryName(solutionFile), "internal.log");

        Assert.Equal((int)ExitCode.Success, Start(solutionFile, "Analyze", "--overrideInternalLogFilePath=" + internalLog));

        var log = File.ReadAllText(internalLog);
        Assert.Contains(PublicStrings.SystemSummary, log);
        Assert.Contains(PublicStrings.SolutionOpened.FormatUserText(solutionFile), log);
        // The solution log sits beside the solution file and takes its name from
        // PublicStrings.NewSolutionName.
        var solutionLog = File.ReadAllText(Path.Combine(Path.GetDirectoryName(solutionFile), "log-" + PublicStrings.NewSolutionName + ".txt"));
        Assert.Contains(UserInitiatedActionConverter.GetAction(UserInitiatedAction.Analyze), solutionLog);
        // This run appends to the internal log the first run wrote, and the checks below look for
        // the failure text in that log.
        Assert.Equal((int)ExitCode.SolutionLoadError, Start(solutionFile + ".missing", "Analyze", "--overrideInternalLogFilePath=" + internalLog));
        Assert.Contains(PublicStrings.SolutionOpenFailedCli, File.ReadAllText(internalLog));
        Assert.Contains("The solution file was not found", File.ReadAllText(internalLog));
        // The log path is placed under the solution file as if that file were a folder, so no log
        // can be created there, yet the start must still succeed.
        Assert.Equal((int)ExitCode.Success, Start(solutionFile, "Analyze", "--overrideInternalLogFilePath=" + Path.Combine(solutionFile, "internal.log")));
        // Plain text that cannot be read as a solution must give the same load error as a missing
        // file.
        File.WriteAllText(solutionFile + ".bad", "not a solution");
        Assert.Equal((int)ExitCode.SolutionLoadError, Start(solutionFile + ".bad", "Analyze", "--overrideInternalLogFilePath=" + internalLog));
        Assert.Equal((int)ExitCode.CommandLineError, Start(solutionFile, "Unknown", "--overrideInternalLogFilePath=" + internalLog));
    }

    /// <summary>
    /// late.txt is created only after the solution is saved, so finding it in the file afterwards
    /// shows that the Discover start both found it and saved the solution.
    /// </summary>
    [Fact]
    public async Task DiscoverActionAddsNewFilesOfTheInputFolderToTheSavedFile()
    {
        var folder = Directory.CreateTempSubdirectory("engine-start-").FullName;
        var input = Directory.CreateDirectory(Path.Combine(folder, "in")).FullName;
        var solutionFile = Path.Combine(folder, "discover.pbs");
        using (var engine = new EngineFixture())
        {
            var provider = engine.Resolve<ISolutionProvider>();
            provider.NewSolution(true);
            // The input folder is still empty here; registering it gives discovery a folder to
            // scan later.
            await provider.Solution.AddDiscoverableItemsAsync(new[] { input }, CancellationToken.None);
            Assert.True(provider.TrySaveSolution(solutionFile, out _));
        }
        File.WriteAllText(Path.Combine(input, "late.txt"), "new");

        Assert.Equal((int)ExitCode.Success, Start(solutionFile, "Discover", "--overrideInternalLogFilePath=" + Path.Combine(folder, "internal.log")));
        Assert.Contains("late.txt", File.ReadAllText(solutionFile));
    }
}
