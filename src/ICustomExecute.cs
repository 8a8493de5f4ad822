/*
 * Describes a program to run at a given step and schedule, with its arguments, root directory, and
 * flags for waiting, ignoring errors and hiding the console; it can be rendered as an instruction
 * string.
 */
namespace NationalInstruments.PackageBuilder.Engine {
	/// <summary>
	/// Represents a custom execute instruction
	/// </summary>
	public interface ICustomExecute	{
		ITargetRootDirectory Root { get; set; }
		string RootLogicalName { get; }
		string ExeName { get; set; }
		string Arguments { get; set; }
		StepType Step { get; set; }
		ScheduleType Schedule { get; set; }
		bool Wait { get; set; }
		bool IgnoreErrors { get; set; }
		bool HideConsoleWindow { get; set; }

		string ToInstructionString ();
	}
}
