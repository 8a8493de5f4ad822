using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AutoMapper;
using NationalInstruments.PackageBuilder.Engine.Models;
using NationalInstruments.PackageManagement.Core;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Represents the mapper responsible for resolving package relationships.
    /// </summary>
    public class PackageRelationshipsResolver : IValueResolver<PackageMetadata, IPackage, ReadOnlyObservableCollection<IPackageRelationship>>
    {
        /// <summary>
        /// Set from the resolution context on every Resolve call; it is read lazily while the
        /// relationship sequence is enumerated, so it must be assigned before the loop below runs.
        /// </summary>
        private IRuntimeMapper _mapper;

        /// <summary>
        /// Converts PackageMetadata into an ObservableCollection of IPackageRelationships
        /// </summary>
        /// <param name="source">The source model being mapped</param>
        /// <param name="destination">The destination model being mapped</param>
        /// <param name="destMember">Old Value (not used in this method)</param>
        /// <param name="context">ResolutionContext State parameter from where this method was called</param>
        /// <returns></returns>
        public ReadOnlyObservableCollection<IPackageRelationship> Resolve(PackageMetadata source, IPackage destination, ReadOnlyObservableCollection<IPackageRelationship> destMember, ResolutionContext context)
        {
            _mapper = context.Mapper;
            // Nothing runs here yet: the chain is lazy, so each relationship string is parsed only
            // while the loop below enumerates it, and a parse failure surfaces there.
            var relationshipList = GetPackageRelationships(nameof(Relation.Breaks), source.Breaks, destination)
                .Concat(GetPackageRelationships(nameof(Relation.Conflicts), source.Conflicts, destination))
                .Concat(GetPackageRelationships(nameof(Relation.Depends),   source.Depends, destination))
                .Concat(GetPackageRelationships(nameof(Relation.Enhances),  source.Enhances, destination))
                .Concat(GetPackageRelationships(nameof(Relation.PreDepends),source.PreDepends, destination))
                .Concat(GetPackageRelationships(nameof(Relation.Provides),   source.Provides, destination))
                .Concat(GetPackageRelationships(nameof(Relation.Recommends), source.Recommends, destination))
                .Concat(GetPackageRelationships(nameof(Relation.Replaces),   source.Replaces, destination))
                .Concat(GetPackageRelationships(nameof(Relation.Suggests),   source.Suggests, destination))
                .Concat(GetPackageRelationships(nameof(Relation.Supplements),source.Supplements, destination));
            foreach(var relationship in relationshipList)
            {
                // Relationships are added to the destination package itself rather than returned,
                // because its collection is read-only.
                destination.AddPackageRelationship(relationship);
            }
            // The profile runs this after the map and ignores the result; the package's own
            // collection already holds the added relationships.
            return null;
        }

        /// <summary>
        /// This method converts a string into a list of PackageRelationship Records
        /// </summary>
        /// <param name="relationshipName">Describes what type of relationship exists</param>
        /// <param name="relationships">relationship is a string of a package and maybe a version with comparison operator</param>
        /// <param name="package">total string given contains all list of relationships</param>
        private IEnumerable<IPackageRelationship> GetPackageRelationships(string relationshipName, IEnumerable<string> relationships, IPackage package)
        {
            // The name comes from nameof on a Relation member, so the parse succeeds unless a
            // member is renamed; on failure that relation type yields nothing and no error is
            // raised.
            if (Enum.TryParse(relationshipName, out Relation currentRelation))
            {
                foreach (var relationship in relationships)
                {
                    // Uses the string-to-relationship map, which throws ArgumentException for a
                    // string the relationship pattern does not match, ending the whole resolution.
                    IPackageRelationship packageRelationship = _mapper.Map<IPackageRelationship>(relationship);
                    packageRelationship.Relation = currentRelation;
                    packageRelationship.Owner = package;
                    yield return packageRelationship;
                }
            }
        }
    }
}
