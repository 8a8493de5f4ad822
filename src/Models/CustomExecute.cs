/*
 * Holds the settings for one executable run during package installation: target root, executable
 * path, arguments, step, schedule and flags for waiting, ignoring errors and hiding the console.
 * The copy constructor copies each setting from another ICustomExecute. The ExeName setter removes
 * leading separators so the path stays relative to Root.
 */
using System;
using NationalInstruments.PackageManagement.Core;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public class CustomExecute : ICustomExecute
    {
        private string _exeNameWithRelativePath;

        /// <summary>
        /// New instances run after the step unless a caller or the copy constructor sets otherwise.
        /// </summary>
        public ScheduleType Schedule { get; set; } = ScheduleType.Post;

        public bool HideConsoleWindow { get; set; } = true;

        public CustomExecute() 
        {
        }
        
        public CustomExecute(ICustomExecute customExecute)
        {
            Root = customExecute.Root;
            // Assigned through the ExeName setter, so the copied name is trimmed again.
            ExeName = customExecute.ExeName;
            Arguments = customExecute.Arguments;
            Wait = customExecute.Wait;
            IgnoreErrors = customExecute.IgnoreErrors;
            HideConsoleWindow = customExecute.HideConsoleWindow;
            Step = customExecute.Step;
            Schedule = customExecute.Schedule;
        }

        public ITargetRootDirectory Root { get; set; }
        public string Arguments { get; set; }
        public StepType Step { get; set; }
        public bool Wait { get; set; }
        public bool IgnoreErrors { get; set; }
        
        public string ExeName
        {
            get { return _exeNameWithRelativePath; }
            set
            {
                // Both separator kinds are stripped, so "\bin\tool.exe" and "/bin/tool.exe" are
                // both stored as relative paths starting at "bin".
                _exeNameWithRelativePath = value.TrimStart(NiLongPath.DirectorySeparatorChar, NiLongPath.AltDirectorySeparatorChar);
            }
        }
    }
}
