namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Status of the current solution for log purposes.
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// Solution is ready to start an operation.
        /// </summary>
        Ready,

        /// <summary>
        /// Operation has started for discovering solution.
        /// </summary>
        Discovering,

        /// <summary>
        /// Solution was discovered successfully.
        /// </summary>
        DiscoverSuccess,

        /// <summary>
        /// Discovery was failed and could not complete.
        /// </summary>
        DiscoverFailure,

        /// <summary>
        /// Discovery was cancelled and didn't complete.
        /// </summary>
        DiscoverCanceled,

        /// <summary>
        /// Operation has started to build distribution.
        /// </summary>
        DistributionBuilding,

        /// <summary>
        /// Distribution was built successfully.
        /// </summary>
        DistributionBuildSuccess,

        /// <summary>
        /// Distribution build failed and could not complete.
        /// </summary>
        DistributionBuildFailure,

        /// <summary>
        /// Distribution build was cancelled and didn't complete.
        /// </summary>
        DistributionBuildCanceled,

        /// <summary>
        /// Operation has started to analyze distribution.
        /// </summary>
        DistributionAnalyzing,

        /// <summary>
        /// Distribution was analyzed successfully.
        /// </summary>
        DistributionAnalysisSuccess,

        /// <summary>
        /// Distribution analysis failed and could not complete.
        /// </summary>
        DistributionAnalysisFailure,

        /// <summary>
        /// Distribution analysis was cancelled and didn't complete.
        /// </summary>
        DistributionAnalysisCanceled,

        /// <summary>
        /// Operation has started to clean distribution.
        /// </summary>
        DistributionCleaning,

        /// <summary>
        /// Distribution was cleaned successfully.
        /// </summary>
        DistributionCleanSuccess,

        /// <summary>
        /// Distribution cleaning failed and could not complete.
        /// </summary>
        DistributionCleanFailure,

        /// <summary>
        /// Distribution cleaning  was cancelled and didn't complete.
        /// </summary>
        DistributionCleanCanceled,

        /// <summary>
        /// Operation has started to deploy feed.
        /// </summary>
        FeedDeploying,

        /// <summary>
        /// Feed deployment was completed successfully.
        /// </summary>
        FeedDeploySuccess,

        /// <summary>
        /// Feed deployement failed and could not complete.
        /// </summary>
        FeedDeployFailure,

        /// <summary>
        /// Feed deployement was cancelled and didn't complete.
        /// </summary>
        FeedDeployCanceled,

        /// <summary>
        /// Operation has started to clean feed.
        /// </summary>
        FeedCleaning,

        /// <summary>
        /// Feed clean was completed successfully.
        /// </summary>
        FeedCleanSuccess,

        /// <summary>
        /// Feed cleaning failed and could not complete.
        /// </summary>
        FeedCleanFailure,
    }
}
