// Stands in for the package manager's NationalInstruments.PackageManagement.Core.FilePackageInstructions:
// the XML model of a package's "instructions" file (custom executes and shortcuts).
using System.Xml.Serialization;

namespace NationalInstruments.PackageManagement.Core.FilePackageInstructions
{
    [XmlRoot("instructions")]
    public class FilePackageInstructions
    {
        [XmlArray("customExecutes")]
        [XmlArrayItem("customExecute")]
        public CustomExecute[] CustomExecutes { get; set; }

        [XmlArray("shortcuts")]
        [XmlArrayItem("shortcut")]
        public Shortcut[] Shortcuts { get; set; }
    }

    public enum StepOption
    {
        [XmlEnum("install")]
        Install,
        [XmlEnum("uninstall")]
        Uninstall
    }

    /// <summary>
    /// A program run by the installer; each *Specified flag says whether its value is written.
    /// </summary>
    public class CustomExecute
    {
        public enum ScheduleOption
        {
            [XmlEnum("pre")]
            Pre,
            [XmlEnum("post")]
            Post,
            [XmlEnum("postall")]
            Postall
        }

        public enum YesNoOption
        {
            [XmlEnum("yes")]
            Yes,
            [XmlEnum("no")]
            No
        }

        [XmlAttribute("root")]
        public string Root { get; set; }

        [XmlAttribute("exeName")]
        public string ExeName { get; set; }

        [XmlIgnore]
        public bool ExeNameSpecified { get; set; }

        [XmlAttribute("arguments")]
        public string Arguments { get; set; }

        [XmlAttribute("step")]
        public StepOption Step { get; set; }

        [XmlIgnore]
        public bool StepSpecified { get; set; }

        [XmlAttribute("schedule")]
        public ScheduleOption Schedule { get; set; }

        [XmlIgnore]
        public bool ScheduleSpecified { get; set; }

        [XmlAttribute("wait")]
        public YesNoOption Wait { get; set; }

        [XmlIgnore]
        public bool WaitSpecified { get; set; }

        [XmlAttribute("ignoreErrors")]
        public YesNoOption IgnoreErrors { get; set; }

        [XmlIgnore]
        public bool IgnoreErrorsSpecified { get; set; }

        [XmlAttribute("hideConsoleWindow")]
        public YesNoOption HideConsoleWindow { get; set; }

        [XmlIgnore]
        public bool HideConsoleWindowSpecified { get; set; }
    }

    public class Shortcut
    {
        [XmlElement("target")]
        public TargetFile Target { get; set; }

        [XmlElement("destination")]
        public DestinationFile Destination { get; set; }
    }

    public class TargetFile
    {
        [XmlAttribute("root")]
        public string Root { get; set; }

        [XmlAttribute("path")]
        public string Path { get; set; }
    }

    public class DestinationFile
    {
        [XmlAttribute("root")]
        public string Root { get; set; }

        [XmlAttribute("path")]
        public string Path { get; set; }
    }
}
