using System;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// Custom executable that a package runs during install or uninstall. Step and Schedule
    /// together decide when it runs.
    /// </summary>
    public interface ICustomExecute
    {
        /// <summary>
        /// Stores the Target Directory textbox where <see cref="ExeName"/> is located.
        /// </summary>
        ITargetRootDirectory Root { get; set; }

        /// <summary>
        /// Specifies the name of the executable or text file to run.
        /// </summary>
        string ExeName { get; set; }

        /// <summary>
        /// Represents the Arguments textbox holding the arguments passed to the custom executable.
        /// </summary>
        string Arguments { get; set; }

        /// <summary>
        /// Stores the Steps select box where the execution, Install or Uninstall process will use to trigger the custom executable.
        /// </summary>
        StepType Step { get; set; }

        /// <summary>
        /// Stores the Schedule select box where the Pre, Post, or Postall radio button is selected.
        /// </summary>
        ScheduleType Schedule { get; set; }

        /// <summary>
        /// Indicates whether or not the action should be performed synchronously compared to the Install or Uninstall process.
        /// </summary>
        bool Wait { get; set; }

        /// <summary>
        /// Indicates whether or not the Install or Uninstall process should check the result of the custom action initiated through the custom executable.
        /// </summary>
        bool IgnoreErrors { get; set; }

        /// <summary>
        /// Indicates whether or not the executable file referenced will show a Console window.
        /// This property will replace the IsConsoleApp property in the legacy UI.
        /// </summary>
        bool HideConsoleWindow { get; set; }
    }
}
