/*
 * Configures AutoMapper to turn package-manager metadata into PackageBuilder models: feed
 * configurations become local feeds, relationship strings become relationship objects, and package
 * metadata becomes packages. Localized text is read with the en-US culture, while flag attributes
 * are read with the invariant culture and default to false when absent. Each package is created
 * through the injected factory from its display name. The relationships resolver then runs after
 * the member maps and adds relationships to the finished package, and it maps each relationship
 * string back through this profile's string map.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using AutoMapper;
using NationalInstruments.PackageBuilder.Engine.Models;
using NationalInstruments.PackageManagement.Core;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Model to View map for NIPackageManager Object to PackageBuilder Package Object.
    /// </summary>
    public class PackageManagerProfile : Profile
    {
        /// <summary>
        /// Packages whose CompatibilityVersion is below this value take Runtime from UserVisible;
        /// those at or above it take it from the VisibleForRuntimeDeployment attribute.
        /// </summary>
        private readonly int _visibleForRuntimeDeploymentCompatibilityVersion = 190000;

        /// <summary>
        /// Constructor for the NIPackageManager to PackageBuilder Package Object profile.
        /// </summary>
        public PackageManagerProfile(
            Func<string, ISolution, IPackage> packageFactory,
            Func<string, ISolution, ILocalFeed> localFeedFactory,
            PackageRelationship.Factory packageRelationshipFactory,
            PackageRelationshipsResolver packageRelationshipsResolver
            )
        {
            // Only the configuration's name reaches the feed factory; the solution argument is
            // passed as null.
            CreateMap<FeedConfiguration, IFeed>()
                .ConstructUsing(rx => localFeedFactory(rx.Name, null));

            CreateMap<string, IPackageRelationship>()
                .ConstructUsing(
                    (s, _) =>
                    {
                        // Strings the relationship pattern rejects throw here, which fails the
                        // whole package map that requested them.
                        Match match = PackageRelationship.PackageRelationshipRegex.Match(s);
                        if (!match.Success)
                        {
                            throw new ArgumentException("Could not parse relationship string: " + s);
                        }
                        // The name and version groups pass through as text; only the constraint is
                        // normalized and turned into an enum by its display name.
                        return packageRelationshipFactory(
                            match.Groups["PackageName"].Value,
                            // The strict constraints are written ">>" and "<<".
                            match.Groups["Constraint"].Value.Replace(">>", ">").Replace("<<", "<").GetEnumFromDisplayName<Constraint>(),
                            match.Groups["Version"].Value);
                    });

            // One culture instance is shared by every localized lookup in the package map below.
            CultureInfo enUS = new CultureInfo("en-US");
            // The lazy quantifier removes each angle-bracketed span on its own, so "Name <mail>"
            // becomes "Name " and then "Name" after Trim.
            Regex maintainerNameRegex = new Regex(@"\<.*?\>");

            // Unless overridden below, members map by AutoMapper's name convention. Construction
            // goes through the factory, and relationships arrive only in AfterMap.
            CreateMap<PackageMetadata, IPackage>()
                .ForMember(pd => pd.DisplayVersion, m => m.MapFrom(pm => pm.GetDisplayVersion(enUS)))
                .ForMember(pd => pd.Synopsis, m => m.MapFrom(pm => GetSynopsisFromPackageMetadataDescription(pm.GetDescription(enUS))))
                .ForMember(pd => pd.Description, m => m.MapFrom(pm => GetDescriptionFromPackageMetadataDescription(pm.GetDescription(enUS))))
                .ForMember(pd => pd.Homepage, m => m.MapFrom(pm => pm.GetHomepage(enUS)))
                .ForMember(pd => pd.Maintainer, m => m.MapFrom(pm => pm.GetMaintainer(enUS)))
                .ForMember(pd => pd.MaintainerName, m => m.MapFrom(pm => maintainerNameRegex.Replace(pm.GetMaintainer(enUS), string.Empty).Trim()))
                .ForMember(pd => pd.Messages, m => m.MapFrom(pm => pm.GetMessages(enUS)))
                .ForMember(pd => pd.ReleaseNotes, m => m.MapFrom(pm => pm.GetReleaseNotes(enUS)))
                // The collection is read-only, so AutoMapper cannot map into it; the resolver adds
                // the relationships to the package after the map instead.
                .ForMember(pd => pd.PackageRelationships, opt => opt.Ignore())
                .ForMember(
                    pd => pd.RequiresImmediateReboot,
                    m => m.MapFrom(
                        pm => string.IsNullOrEmpty(pm.GetAttribute("RequiresImmediateReboot", CultureInfo.InvariantCulture)) ?
                            false :
                            pm.GetAttribute("RequiresImmediateReboot", CultureInfo.InvariantCulture).ParseBool()))
                .ForMember(
                    pd => pd.StoreProduct,
                    m => m.MapFrom(
                        pm => string.IsNullOrEmpty(pm.GetAttribute("StoreProduct", CultureInfo.InvariantCulture)) ?
                            false :
                            pm.GetAttribute("StoreProduct", CultureInfo.InvariantCulture).ParseBool()))
                .ForMember(
                    pd => pd.LegacyProduct,
                    m => m.MapFrom(
                        pm => string.IsNullOrEmpty(pm.GetAttribute("WinInstType", CultureInfo.InvariantCulture)) ?
                            false :
                            pm.GetAttribute("WinInstType", CultureInfo.InvariantCulture).OrdinalEquals("legacy", ignoreCase: true)))
                .ForMember(
                    pd => pd.Runtime,
                    m => m.MapFrom((pm, _) =>
                    {
                        // A missing or non-numeric CompatibilityVersion fails TryParse and yields
                        // false. For example, "180500" is below the threshold, so UserVisible is
                        // used.
                        if (Int32.TryParse(pm.GetAttribute("CompatibilityVersion", CultureInfo.InvariantCulture), out var compatibilityVersion))
                        {
                            // Only a case-insensitive match with PackageBoolValue.True counts as
                            // visible; any other value gives false.
                            var visibleForRuntimeDeployment = pm.GetAttribute("VisibleForRuntimeDeployment", CultureInfo.InvariantCulture).OrdinalEquals(PackageBoolValue.True, ignoreCase: true);

                            // Fallback previosly exported packages
                            return compatibilityVersion < _visibleForRuntimeDeploymentCompatibilityVersion
                                       ? pm.UserVisible
                                       : visibleForRuntimeDeployment;    
                        }

                        return false;
                    }))
                .ForMember(
                    pd => pd.BuildStatus,
                    m => m.MapFrom(
                        (pm, _) => 
                        {
                            // A package read from metadata is reported as successfully built, with
                            // its file name and version.
                            return new BuildStatus
                            {
                                BuildEverSuccessful = true,
                                MostRecentBuildSuccessful = true,
                                FileName = pm.Filename,
                                Version = pm.Version
                            };
                        }
                        ))
                .ConstructUsing(x => packageFactory(x.GetDisplayName(enUS), null))
                .AfterMap((pm, pd, context) => packageRelationshipsResolver.Resolve(pm, pd, null, context));
        }

        private string GetSynopsisFromPackageMetadataDescription(string metadataDescription)
        {
            // The pattern can match zero characters, so on a non-null description it succeeds and
            // returns the text before the first line break: "Tools\r\nMore" gives "Tools".
            Match match = Regex.Match(metadataDescription, @"[^\r\n]*");
            if (match.Success)
            {
                return match.Value;
            }

            return metadataDescription;
        }

        private string GetDescriptionFromPackageMetadataDescription(string metadataDescription)
        {
            // The \r\n alternative is tried first, so a CRLF pair is consumed as one break rather
            // than leaving a stray \n.
            Match match = Regex.Match(metadataDescription, @"(\r\n|\n|\r)");
            if (match.Success)
            {
                // Everything after the first break is kept, so "Tools\r\nMore" gives "More".
                return metadataDescription.Substring(match.Index + match.Length);
            }

            // A single-line description is used whole as the synopsis, which leaves the
            // description empty.
            return string.Empty;
        }
    }
}
