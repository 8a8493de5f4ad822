// The short start: does the application's part around the engine. It builds the container from
// EngineModule, opens the solution file named by the first argument, runs the UserInitiatedAction
// named by the second through IBuilder, saves the solution and exits with the ExitCode.
using Autofac;
using NationalInstruments.PackageBuilder.Engine;
using NationalInstruments.PackageBuilder.Engine.Models;

// The container gets the engine's services from EngineModule. Everything below is resolved from
// it, and the using declaration disposes it when the top-level code returns.
var containerBuilder = new ContainerBuilder();
containerBuilder.RegisterModule<EngineModule>();
using var container = containerBuilder.Build();

var logger = container.Resolve<ILogger>();
logger.LogToScreen = true;
// Internal logging starts before the try, so the finally can stop it. The log path provider
// receives the full argument list, including "--" options, as the named parameter "args".
logger.StartInternalLogging(
    container.Resolve<IFileSystemAccessor>(),
    container.Resolve<IDirectoryManager>(),
    container.Resolve<IPackageManagerWrapper<IPackage, IFeed>>(),
    container.Resolve<IInternalLogPathProvider>(new NamedParameter("args", args)));
try
{
    // Arguments that start with "--" are dropped before the positional count. For example, "a.sln
    // --verbose clean" becomes ["a.sln", "clean"]. The resulting ExitCode is cast to int and
    // becomes the process exit code.
    return (int)await RunAsync(args.Where(a => !a.StartsWith("--")).ToArray());
}
catch (CliException ex)
{
    // Only CliException is turned into an exit code here. Any other exception passes out after the
    // finally has stopped both logs.
    logger.Error(ex.Message, Operation.None, Duration.Transient, (int)ExitCode.CommandLineError);
    return (int)ExitCode.CommandLineError;
}
finally
{
    logger.StopSolutionLogging();
    logger.StopInternalLogging();
}

async Task<ExitCode> RunAsync(string[] positional)
{
    // Exactly two positional arguments are required, and the action name is matched
    // case-insensitively. None parses but is rejected, because it names no action.
    if (positional.Length != 2 || !Enum.TryParse(positional[1], true, out UserInitiatedAction action) || action == UserInitiatedAction.None)
    {
        throw new CliException("Usage: <solution file> <action>, where action is one of Discover, Clean, Analyze, BuildPackages, DeployFeeds, BuildSolution");
    }
    // The resolved plugin manager is not kept. Resolving it here creates it before the default
    // exclusion matches are loaded and the solution is opened.
    container.Resolve<IPluginManager>();
    container.Resolve<IExclusionInfo>().LoadDefaultMatches();
    var solutionProvider = container.Resolve<ISolutionProvider>();
    // A missing or invalid path throws; an unreadable file gives a failed result.
    string failureMessage;
    try
    {
        // GetFullPath makes a relative path absolute against the current directory before loading.
        failureMessage = (await solutionProvider.TryLoadSolutionAsync(Path.GetFullPath(positional[0]))).FailureMessage;
    }
    catch (Exception ex) when (ex is IOException || ex is ArgumentException)
    {
        failureMessage = ex.Message;
    }
    // Success is judged by whether Solution was set, not by the load result. Either failure
    // message, from the result or from the exception, goes into the log details.
    if (solutionProvider.Solution == null)
    {
        logger.Error(PublicStrings.SolutionOpenFailedCli, Operation.None, Duration.Transient, (int)ExitCode.SolutionLoadError, logDetails: LogDetails.CreateString(failureMessage));
        return ExitCode.SolutionLoadError;
    }

    var solution = solutionProvider.Solution;
    var builder = container.Resolve<IBuilder>();
    var token = CancellationToken.None;
    // Clean, BuildPackages, DeployFeeds and BuildSolution get their exit code from the builder.
    // Discover and Analyze return a plain Task, so the last arm derives their code from the log.
    var exitCode = action switch
    {
        UserInitiatedAction.Clean => await builder.CleanDistributionGroupsAndFeedsAsync(solution.DistributionGroups, solution.Feeds, token),
        UserInitiatedAction.BuildPackages => await builder.BuildDistributionGroupsAsync(solution.DistributionGroups, token),
        UserInitiatedAction.DeployFeeds => await builder.DeployFeedsAsync(solution.Feeds, token),
        UserInitiatedAction.BuildSolution => await builder.BuildSolutionAsync(solution.DistributionGroups, solution.Feeds, token),
        _ => await RunWithoutExitCodeAsync(action == UserInitiatedAction.Discover
            ? builder.DiscoverInputItemsAsync(solution.InputSourceItems, (ISourceItemsSet)solution.SourceItems, token)
            : builder.AnalyzeDistributionGroupsAndFeedsAsync(solution.DistributionGroups, token)),
    };
    // The solution is saved after every action. A failed save replaces the action's exit code with
    // SolutionSaveError, even when the action had already failed.
    return solutionProvider.TrySaveSolution(out _, out _) ? exitCode : ExitCode.SolutionSaveError;
}

// Discover and Analyze report through the log alone.
async Task<ExitCode> RunWithoutExitCodeAsync(Task action)
{
    await action;
    // Any entry in logger.Errors gives BuildDeployError, whether it was logged by this action or
    // earlier in the run.
    return logger.Errors.Any() ? ExitCode.BuildDeployError : ExitCode.Success;
}
