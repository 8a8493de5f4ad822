/*
 * Represents a path option as a relative path paired with an absolute path.
 * PathConfigurationOptionValue stores the two strings and hands them out through GetValue as a
 * fresh PathContainer, so the shared equality compares containers with PathContainer.Equals
 * instead of by reference. PathContainer can also derive its relative path from the solution's
 * directory through a source-root mapper.
 */
using NationalInstruments.Core;
using System;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// Class to hold two path values so they can be resolved independently.
    /// </summary>
    public sealed class PathContainer : IEquatable<PathContainer>
    {
        public string RelativePath { get; }

        public string AbsolutePath { get; }

        public PathContainer(ISolutionProvider solutionProvider,
            ISourceRootDirectoryMapper sourceRootDirectoryMapper, string absolutePath)
        {
            var solutionDirectoryPath = NiLongPath.GetDirectoryName(solutionProvider.Solution.SaveLocation);
            // If either the solution directory or the absolute path is null or empty, the absolute
            // path is kept as the relative one. Otherwise the mapper computes the relative form
            // from the solution directory.
            RelativePath = string.IsNullOrEmpty(solutionDirectoryPath) || string.IsNullOrEmpty(absolutePath)
                ? absolutePath
                : sourceRootDirectoryMapper.GetRelativeSourceRootPath(solutionDirectoryPath, absolutePath);
            AbsolutePath = absolutePath;
        }

        public PathContainer(string relativePath, string absolutePath)
        {
            RelativePath = relativePath;
            AbsolutePath = absolutePath;
        }

        public bool Equals(PathContainer other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Both paths must match under PathExtensions.PathEquals, so a container that differs
            // only in its relative path is unequal.
            return
                PathExtensions.PathEquals(RelativePath, other.RelativePath) &&
                PathExtensions.PathEquals(AbsolutePath, other.AbsolutePath);
        }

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

            // Objects of any other type are unequal.
            if (obj is PathContainer other)
            {
                return Equals(other);
            }
            return false;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = RelativePath == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(RelativePath);
                // The relative hash is multiplied by 397 and then XORed with the absolute hash.
                // This way swapping the two paths usually changes the result. Both ignore case,
                // as PathExtensions.PathEquals does in Equals.
                hashCode = (hashCode * 397) ^ (AbsolutePath == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(AbsolutePath));
                return hashCode;
            }
        }
    }

    /// <summary>
    /// Model class for representing MSBuild Property values for the Configuration Options
    /// </summary>
    public class PathConfigurationOptionValue : ConfigurationOptionValue, IPathConfigurationOptionValue
    {
        public string RelativePath { get; set; }

        public string AbsolutePath { get; set; }

        public PathConfigurationOptionValue(string relativePath, string absolutePath)
        {
            RelativePath = relativePath;
            AbsolutePath = absolutePath;
        }

        /// <inheritdoc />
        public override IConfigurationOptionValue Clone()
        {
            // Strings are immutable, so the clone can share them; reassigning either path on one
            // object does not affect the other.
            return new PathConfigurationOptionValue(RelativePath, AbsolutePath);
        }

        /// <inheritdoc />
        public override object GetValue()
        {
            // A new container per call means the base Equals and GetHashCode rely on
            // PathContainer's equality and hash, not on identity.
            return new PathContainer(RelativePath, AbsolutePath);
        }

        /// <inheritdoc />
        public override void SetValue(object value)
        {
            // The cast throws for any object that is not a PathContainer; both strings are then
            // copied from it.
            var container = (PathContainer)value;
            RelativePath = container.RelativePath;
            AbsolutePath = container.AbsolutePath;
        }
    }
}
