using System.Runtime.Serialization;
using NationalInstruments.PackageManagement;
using NationalInstruments.PackageManagement.Core;
using NationalInstruments.PackageManagement.Core.FilePackageInstructions;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    /// <summary>
    /// DTO representing Execute.
    /// </summary>
    [DataContract(IsReference = true, Name = "CustomExecute")]
    internal class CustomExecuteDto
    {
        /// <summary>
        /// Gets the logical name of the root the program path is relative to.
        /// </summary>
        [DataMember]
        public virtual string RootLogicalName { get; private set; }

        /// <summary>
        /// Gets the name of the program to execute.
        /// </summary>
        [DataMember]
        public virtual string ExeName { get; private set; }

        /// <summary>
        /// Gets any command line argument.
        /// </summary>
        [DataMember]
        public virtual string Arguments { get; private set; }

        /// <summary>
        /// Execution step.
        /// </summary>
        [DataMember]
        public virtual StepType Step { get; private set; }

        /// <summary>
        /// Execution schedule.
        /// </summary>
        [DataMember]
        public virtual ScheduleType Schedule { get; private set; }

        /// <summary>
        /// If true, the execution will wait for the command to complete.
        /// </summary>
        [DataMember]
        public virtual bool Wait { get; private set; }

        /// <summary>
        /// If true, will ignore any execution error.
        /// </summary>
        [DataMember]
        public virtual bool IgnoreErrors { get; private set; }

        /// <summary>
        /// If true, hide the console window.
        /// </summary>
        [DataMember]
        public virtual bool HideConsoleWindow { get; private set; }
    }
}
