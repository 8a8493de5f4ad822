using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A node of the hierarchy held by <see cref="ILogDetails"/>.
    /// </summary>
    public interface ILogDetailData
    {
        /// <summary>
        /// Cell values for this node, in ColumnHeaders order.
        /// </summary>
        IEnumerable<string> Values { get; }

        IEnumerable<ILogDetailData> Children { get; }

        /// <summary>
        /// Controls only how the node is first shown. Its contents are unchanged.
        /// </summary>
        bool IsCollapsedInErrorPaneByDefault { get; }

        /// <summary>
        /// Additional-detail nodes are hidden unless additional details are requested.
        /// </summary>
        bool IsAdditionalDetail { get; }

        /// <summary>
        /// Marks every child as additional detail.
        /// </summary>
        bool ChildrenAreAdditionalDetails { get; }

        /// <summary>
        /// When set, paths in Values are shown as file names only.
        /// </summary>
        bool OnlyShowPathFileNameByDefault { get; }
    }
}
