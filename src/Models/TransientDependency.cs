using System.Collections;
using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// Represents a file within the application's folder hierarchy that is a build host specific dependency.
    /// </summary>
    public sealed class TransientDependency : ITransientDependency, IEnumerable<ITransientDependency>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TransientDependency"/> class.
        /// </summary>
        /// <param name="sourcePath">The source path.</param>
        /// <param name="transientDependencyType">Type of the transient dependency.</param>
        /// <param name="existsOnDisk">if set to <c>true</c> the file exists on disk otherwise it's <c>false</c>.</param>
        public TransientDependency(string sourcePath, TransientDependencyType transientDependencyType, bool existsOnDisk = true)
        {
            // Only SourcePath takes part in equality and hashing; the type and ExistsOnDisk do
            // not.
            SourcePath = sourcePath;
            ExistsOnDisk = existsOnDisk;
            TransientDependencyType = transientDependencyType;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The list of sub TransientDependency files this object depends on
        /// </summary>
        public ISet<ITransientDependency> TransientDependencies { get; } = new HashSet<ITransientDependency>();

        /// <summary>
        /// Gets if the file exists on disk
        /// </summary>
        public bool ExistsOnDisk { get; }
        
        /// <summary>
        /// The absolute path of the transient dependency on the source machine
        /// </summary>
        public string SourcePath { get; }

        /// <summary>
        /// The type of transient dependency
        /// </summary>
        public TransientDependencyType TransientDependencyType { get; }
        #endregion Properties

        #region Methods

        /// <summary>
        /// TransientDependencies is a set, so a dependency equal by path to an existing child is
        /// not added, even if its type or ExistsOnDisk differs.
        /// </summary>
        public void Add(ITransientDependency dependency)
        {
            TransientDependencies.Add(dependency);
        }

        /// <summary>
        /// Two dependencies with equal paths are equal regardless of type or ExistsOnDisk. This
        /// overload accepts any ITransientDependency implementation.
        /// </summary>
        public bool Equals(ITransientDependency other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // GetHashCode upper-cases the path so paths that PathEquals treats as equal also hash
            // alike; if one of them changes, the other must change with it.
            if (!SourcePath.PathEquals(other.SourcePath))
            {
                return false;
            }

            return true;
        }


        public override string ToString()
        {
            return $"{SourcePath} [{TransientDependencyType.ToString()}]";
        }

        #endregion Methods

        #region IEnumerable<ITransientDependency> Members
        /// <summary>
        /// Gets the Enumerator for this object
        /// </summary>
        /// <returns>The enumerator instance</returns>
        public IEnumerator<ITransientDependency> GetEnumerator()
        {
            // Yields only the direct children, not the whole tree.
            return TransientDependencies.GetEnumerator();
        }
        #endregion IEnumerable<ITransientDependency> Members

        #region IEquatable<ITransientDependency> Members

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Unlike the typed overload, this one requires the exact same runtime type.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((TransientDependency)obj);
        }

        #endregion IEquatable<ITransientDependency> Members

        #region System.Object overrides

        public override int GetHashCode()
        {
            // A null path hashes to 0.
            return (SourcePath != null ? SourcePath.ToUpperInvariant().GetHashCode() : 0) * 397;
        }

        #endregion System.Object overrides

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion IEnumerable Members

    }
}
