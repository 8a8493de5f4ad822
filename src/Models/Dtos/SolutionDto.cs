/*
 * Serializes a solution under the contract name "Solution", writing members in the fixed Order 0
 * to 7. Source items and distributions live in public properties that are not data members.
 * Private getters stand in for them in the stream, and each getter sorts its list by
 * dependency-tree height and stores the sorted list back, so writing a solution also reorders
 * these lists in memory. On read, the OnDeserializing hook creates empty lists first, because
 * DataContractSerializer builds the object without running a constructor.
 */
using NationalInstruments.PackageBuilder.Engine.Models;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    [DataContract (IsReference = true, Name = "Solution")]
    internal class SolutionDto
    {
        [OnDeserializing]
        private void SetValuesOnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// Any list whose element is absent from the stream stays as the empty list created here,
        /// instead of null.
        /// </summary>
        private void Initialize()
        {
           Feeds = new List<FeedDto>();
           DistributionGroups = new List<DistributionGroupDto>();
           PluginConfigurationOptions = new List<ConfigurationOptionDto>();
           SourceItems =  new List<SourceItemDto>();
           InputSourceItems = new List<SourceItemDto>();
           Distributions = new List<DistributionDto>();

        }

        /// <summary>
        /// SaveLocation has no DataMember, so it is never written and is not restored on read.
        /// </summary>
        public virtual string SaveLocation { get; set; }

        [DataMember(Order=0)]
        public virtual string Name { get; private set; }

        public virtual IList<SourceItemDto> SourceItems { get; private set; }

        [DataMember(Order=1, Name = "SourceItems")]
        private IList<SourceItemDto> SourceItemDtos
        {
            get
            {
                // Sort keys are GetTreeHeight over DependentItems ascending, then the number of
                // direct dependents, then RelativePath using the default string comparison. A null
                // list yields a new empty list, which is stored back as well.
                return SourceItems = SourceItems?
                .OrderBy(SourceItemDependencyTreeDepth)
                .ThenBy(s => s.DependentItems.Count)
                .ThenBy(s => s.RelativePath)
                .ToList() ?? new List<SourceItemDto>();
            }
        }

        /// <summary>
        /// InputSourceItems is written as it stands, without the sorting applied to SourceItems.
        /// </summary>
        [DataMember(Order = 2)]
        public virtual IList<SourceItemDto> InputSourceItems { get; private set; }

        public virtual IList<DistributionDto> Distributions { get; private set; }

        /// <summary>
        /// Example: the list [source S, package P with height 2, package Q with height 0] groups
        /// into false {S} and then true {P, Q}. The package group is reordered to Q, P, so the
        /// stream holds S, Q, P. OrderBy is stable, so packages of equal height keep their relative
        /// order.
        /// </summary>
        [DataMember(Order=3, Name = "Distributions")]
        private IList<DistributionDto> DistributionDtos
        {
            get
            {
                // Packages sort by relationship tree height; other distributions keep their
                // order. Group order follows the first item's kind.
                return Distributions = Distributions?
                .GroupBy(d => d is PackageDto)
                .SelectMany(g =>
                    g.Key
                        ? g.OrderBy(p => DistributionDependencyTreeDepth((PackageDto)p))
                        : g.AsEnumerable())
                .ToList() ?? new List<DistributionDto>();
            }
        }

        [DataMember(Order = 4)]
        public virtual IList<FeedDto> Feeds { get; private set; }

        [DataMember(Order = 5)]
        public virtual IList<DistributionGroupDto> DistributionGroups { get; private set; }

        [DataMember(Order = 6)]
        public bool TestStandMode { get; set; }

        [DataMember(Order = 7)]
        public virtual ICollection<ConfigurationOptionDto> PluginConfigurationOptions { get; private set; }

        /// <summary>
        /// Passes the item's dependents to GetTreeHeight with a selector that descends into each
        /// dependent's own DependentItems.
        /// </summary>
        private int SourceItemDependencyTreeDepth(SourceItemDto s) =>
            EnumerableExtensions.GetTreeHeight(s.DependentItems, x => x.DependentItems);

        /// <summary>
        /// The child selector steps from a relationship to its Package's relationships. A null
        /// relationship, a null Package (never restored from the stream) or a null list all give no
        /// children, so that branch ends there.
        /// </summary>
        private int DistributionDependencyTreeDepth(PackageDto p)
        {
            return EnumerableExtensions.GetTreeHeight(p.PackageRelationships,
                x => x?.Package?.PackageRelationships ?? Enumerable.Empty<PackageRelationshipDto>());
        }
    }
}
