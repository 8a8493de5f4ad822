using System.Diagnostics;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// The target root directory.
    /// </summary>
    [DebuggerDisplay("{LogicalName} - {PhysicalPath}")]
    public class TargetRootDirectory : RootDirectory, ITargetRootDirectory
    {
        /// <summary>
        /// Backing fields raise change notifications through their property setters, so a bound
        /// view sees each update.
        /// </summary>
        private string _niPathName;
        private string _suggestedPath;
        private string _tooltipHintPath;
        /// <summary>
        /// Whether the target root directory is visible on any cpu
        /// </summary>
        public virtual bool IsVisibleOnAnyCpu { get; } = true;

        /// <summary>
        /// Whether the target root directory is visible on 64 bit
        /// </summary>
        public virtual bool IsVisibleOn64Bit { get; } = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetRootDirectory"/> class.
        /// </summary>
        /// <param name="logicalName">         The logical name. </param>
        /// <param name="niPathName">          The National Instruments image path variable. </param>
        /// <param name="physicalPath">        The physical path. </param>
        /// <param name="tooltipHintPath">     The expected native path. </param>
        public TargetRootDirectory(string logicalName, string niPathName, string physicalPath, string tooltipHintPath) : base(logicalName, physicalPath)
        {
            // Assigned through the setters, so change notifications are raised during construction
            // as well.
            NiPathName = niPathName;
            TooltipHintPath = tooltipHintPath;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetRootDirectory"/> class.
        /// </summary>
        /// <param name="logicalName">             The logical name. </param>
        /// <param name="niPathName">              The National Instruments image path variable. </param>
        /// <param name="physicalPath">            The physical path. </param>
        /// <param name="tooltipHintPath">         The expected native path. </param>
        /// <param name="suggestedPath">           The suggested native path. </param>
        public TargetRootDirectory(string logicalName, string niPathName, string physicalPath, string tooltipHintPath, string suggestedPath) :
            this(logicalName, niPathName, physicalPath, tooltipHintPath)
        {
            // Only this overload sets a suggested path; with the other constructor it stays null.
            SuggestedPath = suggestedPath;
        }

        /// <summary>
        /// Gets the expected native path.
        /// </summary>
        public string TooltipHintPath
        {
            get
            {
                return _tooltipHintPath;
            }
            set
            {
                _tooltipHintPath = value;
                // The string must match the property name exactly, or a bound view will not
                // refresh.
                OnPropertyChanged("TooltipHintPath");
            }
        }

        /// <summary>
        /// Gets the National Instruments image path variable.
        /// </summary>
        public string NiPathName
        {
            get
            {
                return _niPathName;
            }
            set
            {
                _niPathName = value;
                // The string must match the property name exactly, or a bound view will not
                // refresh.
                OnPropertyChanged("NiPathName");
            }
        }

        /// <summary>
        /// Gets the suggested native path.
        /// </summary>
        public string SuggestedPath
        {
            get
            {
                return _suggestedPath;
            }
            set
            {
                _suggestedPath = value;
                // The string must match the property name exactly, or a bound view will not
                // refresh.
                OnPropertyChanged("SuggestedPath");
            }
        }

        /// <inheritdoc />
        /// this version is always visible
        public virtual bool IsVisibleOn(PackageArchitecture architecture) => true;

        /// <inheritdoc />
        /// this version is always visible
        public virtual bool IsVisibleOn(string architecture) => true;
    }
}
