/*
 * Converts a custom-execute description (ICustomExecute) into the package-management library's
 * CustomExecute instruction. ConvertToNipkgCustomExecute is the entry point. It uses the helpers
 * below to split the root from the executable path, escape the arguments, map the step and
 * schedule enums, and turn booleans into Yes/No options. The enum helpers throw
 * ArgumentOutOfRangeException for None or any unlisted value, so the conversion fails instead of
 * producing an instruction without a step or schedule.
 */
using System;
using NationalInstruments.PackageManagement;
using NationalInstruments.PackageManagement.Core;
using NationalInstruments.PackageManagement.Core.FilePackageInstructions;
using NipkgCustomExecute = NationalInstruments.PackageManagement.Core.FilePackageInstructions.CustomExecute;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public static class CustomExecuteNipkgConverterExtensions
    {
        internal static NipkgCustomExecute ConvertToNipkgCustomExecute(this ICustomExecute obnenoCustomExecute)
        {
            var (exeNameRoot, exeName) = ConvertRootAndExeNameFromObnenoToNipkg(obnenoCustomExecute);
            var arguments = FormatArguments(obnenoCustomExecute.Arguments);

            return new NipkgCustomExecute
            {
                Arguments = arguments,
                ExeName = exeName,
                ExeNameSpecified = !string.IsNullOrEmpty(obnenoCustomExecute.ExeName),
                HideConsoleWindow = ConvertBoolToYesNo(obnenoCustomExecute.HideConsoleWindow),
                HideConsoleWindowSpecified = true,
                IgnoreErrors = ConvertBoolToYesNo(obnenoCustomExecute.IgnoreErrors),
                IgnoreErrorsSpecified = true,
                Root = exeNameRoot,
                Schedule = ConvertScheduleTypeFromObnenoToNipkg(obnenoCustomExecute.Schedule),
                ScheduleSpecified = true,
                Wait = ConvertBoolToYesNo(obnenoCustomExecute.Wait),
                WaitSpecified = true,
                Step = ConvertStepOptionFromObnenoToNipkg(obnenoCustomExecute.Step),
                StepSpecified = true
            };
        }

        /// <summary>
        /// Returns a root and an executable path that is relative to that root, so the two must be
        /// used together as Root and ExeName.
        /// </summary>
        internal static (string root, string exeName) ConvertRootAndExeNameFromObnenoToNipkg(ICustomExecute obnenoCustomExecute)
        {
            // ConvertRoot splits the root's NiPathName into a root and the leftover path beneath
            // it. That leftover path is prefixed to ExeName below, so nothing from the original
            // root is lost.
            var (exeNameRoot, remainingPath) = InstructionsFile.ConvertRoot(obnenoCustomExecute.Root.NiPathName);

            // Combine with '\' here because this issue is specific to this use case and doesn't apply to the other root
            // types.
            var rootRelativeExeName = NiLongPath.Combine(remainingPath, obnenoCustomExecute.ExeName);

            return (exeNameRoot, rootRelativeExeName);
        }

        /// <summary>
        /// Only Install and Uninstall have a counterpart in the output.
        /// </summary>
        internal static StepOption ConvertStepOptionFromObnenoToNipkg(StepType stepType)
        {
            switch (stepType)
            {
                case StepType.Install:
                    return StepOption.Install;
                case StepType.Uninstall:
                    return StepOption.Uninstall;
                case StepType.None:
                default:
                    // None is grouped with default on purpose, so a missing step throws and
                    // reports the offending value in the exception.
                    throw new ArgumentOutOfRangeException(nameof(stepType), stepType, null);
            }
        }

        /// <summary>
        /// Pre, Post and Postall map one-to-one to the output options.
        /// </summary>
        internal static NipkgCustomExecute.ScheduleOption ConvertScheduleTypeFromObnenoToNipkg(ScheduleType schedule)
        {
            switch (schedule)
            {
                case ScheduleType.Pre:
                    return NipkgCustomExecute.ScheduleOption.Pre;
                case ScheduleType.Post:
                    return NipkgCustomExecute.ScheduleOption.Post;
                case ScheduleType.Postall:
                    return NipkgCustomExecute.ScheduleOption.Postall;
                case ScheduleType.None:
                default:
                    // None and any unlisted schedule value throw here, exactly as in the step
                    // mapping.
                    throw new ArgumentOutOfRangeException(nameof(schedule), schedule, null);
            }
        }

        /// <summary>
        /// Every boolean option in the instruction is written as Yes or No, and this is where that
        /// mapping happens.
        /// </summary>
        internal static NipkgCustomExecute.YesNoOption ConvertBoolToYesNo(bool value)
        {
            return value ? NipkgCustomExecute.YesNoOption.Yes : NipkgCustomExecute.YesNoOption.No;
        }

        internal static string FormatArguments(string arguments)
        {
            // Quotes become &quot; first, then %temp% in any case becomes %NIPkgMgrTempUnique%.
            // For example, "a b" %TEMP%\x becomes &quot;a b&quot; %NIPkgMgrTempUnique%\x. Null
            // stays null.
            return arguments?.Replace("\"", "&quot;").Replace("%temp%", "%NIPkgMgrTempUnique%", StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
