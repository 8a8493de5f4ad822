/*
 * A distribution model with an observable item collection, output and staging directories, and
 * plugin-supplied options and files. It raises property changes, reports validation errors both
 * ways, and is a source of name-change events.
 */
using NationalInstruments.PackageBuilder.Engine.Events;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace NationalInstruments.PackageBuilder.Engine {
	public interface IDistribution : IModelBase, INotifyPropertyChanged, INotifyDataErrorInfo, IDataErrorInfo, INameChangedSource {
		ObservableCollection<IDistributionItem> DistributionItems { get; }
		string OutputDirectory { get; set; }
		string StageDirectory { get; }

		ICollection<IConfigurationOption> PluginConfigurationOptions { get; }
		IEnumerable<string> PluginAddedFiles { get;}
		/// <summary>
		/// The file enumeration is read-only, so this method is the only way the interface offers
		/// to add plugin files.
		/// </summary>
		void AddPluginAddedFile(string path);
		bool PrebuildAnalysisEnabled { get; set; }
		bool SkipStaging { get; set; }
	}
}
