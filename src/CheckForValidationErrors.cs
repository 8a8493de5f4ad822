using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A base class for a rule checking that no models items in a feed have validation errors
    /// </summary>
    public abstract class CheckForValidationErrors<T> : IAnalysisRule<T> where T : IModelBase
    {
        /// <summary>
        /// Format message for this specific rule
        /// </summary>
        protected abstract MessageMetadata FormatMainMessage(T modelItem, out object[] logMessageParameters);

        /// <summary>
        /// Returns a report listing the validation errors of a model item
        /// </summary>
        public IAnalysisReport Execute(T modelItem, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            List<string> errors = new List<string>();

            // Errors are refreshed first so the report reflects the current property values rather
            // than a stale error set.
            modelItem.RefreshErrors();
            var errs = modelItem.GetAllErrors();

            if (errs.Any())
            {
                foreach (var propertyErrors in errs)
                {
                    // Each error line is prefixed with the localized property name, giving one
                    // line per error, such as "Name: value is required".
                    var localizedPropertyName = PublicStrings.PropertyNames.GetLocalizedString(modelItem.GetType(), propertyErrors.Key);
                    foreach (var propertyError in propertyErrors.Value)
                    {
                        errors.Add($"{localizedPropertyName}: {propertyError}");
                    }
                }

                // The message is formatted only when errors exist, so subclasses are never asked
                // for parameters on a clean item.
                var mainMessage = FormatMainMessage(modelItem, out var mainMessageParameters);

                return new AnalysisReport(mainMessage, LogDetails.CreateList(errors, false), mainMessageParameters);
            }
            // No errors yields null, which the analyzer treats as nothing to log.
            return null;
        }
    }
}
