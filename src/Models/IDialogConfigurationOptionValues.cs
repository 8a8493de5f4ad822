/*
 * Option value holding a list of values and an async ShowDialog callback that receives that list
 * and an object.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public interface IDialogConfigurationOptionValues : IConfigurationOptionValue
    {
        IList<IConfigurationOptionValue> Values { get; }

        Func<IList<IConfigurationOptionValue>, object, Task> ShowDialog { get; }
    }
}
