/*
 * Describes one command-line option: its prototype, help description, the action that receives its
 * value, and its invocation stage.
 */
using System;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class CommandLineParameter
    {
        public string Prototype { get; set; }
        public string Description { get; set; }
        public Action<string> Action { get; set; }
        public CommandLineInvocationStage CommandLineInvocationStage { get; set; }
    }
}
