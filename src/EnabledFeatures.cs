using System;
using System.Collections.Generic;
using NationalInstruments.Core;
using NationalInstruments.FeatureToggles;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Serves as the parent of feature toggle disposables.
    /// Disposes new feature toggles when it is disposed itself.
    /// Provides a ledger of new feature toggles that have temporarily
    /// been enabled.
    /// </summary>
    public sealed class EnabledFeatures : Disposable
    {
        private IList<IDisposable> _featureToggleDisposables = new List<IDisposable>();
        private readonly ILogger _logger;

        public EnabledFeatures(ILogger logger)
        {
            _logger = logger;
        }

        public void TemporarilyEnableFeature(string featureName)
        {
            // Calls are not deduplicated; enabling one feature twice keeps two disposables.
            _featureToggleDisposables.Add(FeatureToggleSupport.TemporarilyEnableFeature(featureName));
            _logger.Internal("Enabled preview feature: {0}".FormatUserText(featureName));
        }
        public void TemporarilyDisableFeature(string featureName)
        {
            _featureToggleDisposables.Add(FeatureToggleSupport.TemporarilyDisableFeature(featureName));
            _logger.Internal("Disabled preview feature: {0}".FormatUserText(featureName));
        }


        protected override void DisposeManagedResources()
        {
            // Disposables are released in the order they were added.
            foreach (IDisposable disposable in _featureToggleDisposables)
            {
                disposable.Dispose();
            }
            base.DisposeManagedResources();
        }
    }
}
