/*
 * An option value made of a list of values, plus an asynchronous callback that shows a dialog for
 * those values and a distribution group.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NationalInstruments.PackageBuilder.Engine {
	public interface IDialogConfigurationOptionValues : IConfigurationOptionValue {
		IList<IConfigurationOptionValue> Values { get; }
		Func<IList<IConfigurationOptionValue>, IDistributionGroup, Task> ShowDialog { get; }
	}
}
