using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Root of every editable model; GetAllErrors also gathers child models' errors, each key
    /// mapping to a read-only list of messages.
    /// </summary>
    public interface IModelBase : INotifyPropertyChanged, INotifyDataErrorInfo, IDataErrorInfo
    {
         /// <summary>
        /// A friendly name of a model.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets the all errors available in the model and child models.
        /// </summary>
        /// <returns>A list of all errors</returns>
        ReadOnlyDictionary<string, IReadOnlyCollection<string>> GetAllErrors();

        /// <summary>
        /// Refreshes the validation errors.
        /// </summary>
        void RefreshErrors();
    }
}
