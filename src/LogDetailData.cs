/*
 * Holds one node of a log-detail tree: an array of strings (one per column, or a single line),
 * four display flags and a list of child nodes. The first two constructors chain into the third.
 * They wrap a single string into a one-element array and supply an empty child list. Children can
 * still be appended after construction, and ContainsChild matches children by their values rather
 * than by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Represents a single <see cref="string"/> object within the overall <see cref="LogDetails"/> structure.
    /// </summary>
    public class LogDetailData : ILogDetailData
    {
        /// <summary>
        /// This is a new list built from the constructor argument, so later changes to the caller's
        /// sequence don't reach this node; Children exposes it directly.
        /// </summary>
        private readonly ICollection<ILogDetailData> _children;

        public LogDetailData(
            string value,
            bool isCollapsedInErrorPaneByDefault = true,
            bool isAdditionalDetail = false,
            bool childrenAreAdditionalDetails = false,
            bool onlyShowPathFileNameByDefault = false) : this(new[] { value }, isCollapsedInErrorPaneByDefault, isAdditionalDetail, childrenAreAdditionalDetails, onlyShowPathFileNameByDefault)
        { }

        public LogDetailData(IEnumerable<string> values,
            bool isCollapsedInErrorPaneByDefault = true,
            bool isAdditionalDetail = false,
            bool childrenAreAdditionalDetails = false,
            bool onlyShowPathFileNameByDefault = false)
            : this(
                  values,
                  new List<ILogDetailData>(),
                  isCollapsedInErrorPaneByDefault,
                  isAdditionalDetail,
                  childrenAreAdditionalDetails,
                  onlyShowPathFileNameByDefault)
        { }

        public LogDetailData(
            IEnumerable<string> values,
            IEnumerable<ILogDetailData> children,
            bool isCollapsedInErrorPaneByDefault = true,
            bool isAdditionalDetail = false,
            bool childrenAreAdditionalDetails = false,
            bool onlyShowPathFileNameByDefault = false)
        {
            // A null children argument becomes an empty list, so the field is never null for
            // Children, ContainsChild or AddChild.
            _children = children?.ToList() ?? new List<ILogDetailData>();
            // The values are turned into an array here, so a null sequence throws at construction
            // rather than later.
            Values = values.ToArray();
            IsCollapsedInErrorPaneByDefault = isCollapsedInErrorPaneByDefault;
            IsAdditionalDetail = isAdditionalDetail;
            ChildrenAreAdditionalDetails = childrenAreAdditionalDetails;
            OnlyShowPathFileNameByDefault = onlyShowPathFileNameByDefault;
        }

        /// <inheritdoc />
        public IEnumerable<string> Values { get; }

        /// <inheritdoc />
        public bool IsCollapsedInErrorPaneByDefault { get; }

        /// <inheritdoc />
        public bool IsAdditionalDetail { get; }

        /// <inheritdoc />
        public bool ChildrenAreAdditionalDetails { get; }

        public bool OnlyShowPathFileNameByDefault { get; }

        /// <inheritdoc />
        public IEnumerable<ILogDetailData> Children => _children;

        public void AddChildren(IEnumerable<ILogDetailData> children)
        {
            foreach (var child in children)
            {
                // Children are appended as given, with no duplicate check; ContainsChild is a
                // separate test.
                AddChild(child);
            }
        }

        public bool ContainsChild(ILogDetailData other)
        {
            // Two nodes match when their value sequences have the same length and equal strings in
            // order, compared ordinally ignoring case; for example ["A.txt"] matches ["a.TXT"] but
            // not ["a.txt", "x"]. Flags and grandchildren are not compared.
            return _children.Any(child => child.Values.SequenceEqual(other.Values, StringComparer.OrdinalIgnoreCase));
        }

        public void AddChild(ILogDetailData child)
        {
            _children.Add(child);
        }
    }
}
