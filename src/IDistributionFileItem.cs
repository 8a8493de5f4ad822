/*
 * A file entry of a distribution, giving its absolute source path, install flags (program item,
 * ActiveX server, GAC), a staging-processing flag and plugin options.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace NationalInstruments.PackageBuilder.Engine {
	public interface IDistributionFileItem : IDistributionItem, IModelBase, INotifyPropertyChanged, INotifyDataErrorInfo, IDataErrorInfo {
		string SourceAbsolutePath { get; }
		bool CreateProgramItem { get; set; }
		bool ActiveXServer { get; set; }
		bool InstallToGac { get; set; }
		bool ProcessDuringStaging { get; set; }
		ICollection<IConfigurationOption> PluginConfigurationOptions { get; }
	}
}
