/*
 * Base for model objects: a name, change notification and both data-error interfaces, with
 * GetAllErrors returning a read-only string-keyed map of error lists; IBuildableBase marks
 * buildable models.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public interface IModelBase : INotifyPropertyChanged, INotifyDataErrorInfo, IDataErrorInfo
    {
        string Name { get; set; }

        ReadOnlyDictionary<string, IReadOnlyCollection<string>> GetAllErrors();

        void RefreshErrors();
    }

    public interface IBuildableBase : IModelBase
    {
    }
}
