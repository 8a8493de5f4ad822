/*
 * Renders log details as an indented plain-text tree of tables: each group of sibling rows is laid
 * out with its own column widths, and child rows are rendered recursively beneath their parent one
 * indent deeper. Callers set the details and the show-additional-details flag through the fluent
 * setters, then call Build, which starts a fresh StringBuilder on each call. Rows flagged as
 * additional details are hidden unless the flag is on, and an ellipsis marks a row whose hidden
 * children were left out.
 */
using System;
using System.Linq;
using System.Text;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class LogDetailsStringBuilder : ILogDetailsStringBuilder
    {
        private string[] _columnHeaders = Array.Empty<string>();
        private ILogDetailData[] _roots = Array.Empty<ILogDetailData>();
        private bool _showAdditionalDetails;
        private int _numCols;
        private StringBuilder _stringBuilder;
        private const int IndentWidth = 3;

        public ILogDetailsStringBuilder SetLogDetails(ILogDetails logDetails)
        {
            // Copied to arrays, and _numCols taken from the header count, which then sets the
            // column layout of every row.
            _columnHeaders = logDetails.ColumnHeaders.ToArray();
            _roots = logDetails.Roots.ToArray();
            _numCols = _columnHeaders.Length;
            return this;
        }

        public ILogDetailsStringBuilder SetShowAdditionalDetails(bool value)
        {
            _showAdditionalDetails = value;
            return this;
        }

        /// <summary>
        /// Root rows start at depth 1, so they are indented by 3 spaces; trailing newline
        /// characters are trimmed from the end of the result.
        /// </summary>
        public string Build()
        {
            _stringBuilder = new StringBuilder();
            BuildTableString(_roots, 1);

            return _stringBuilder.ToString().TrimEnd(Environment.NewLine.ToCharArray());
        }

        /// <summary>
        /// Widths are computed per sibling group, so columns line up only among rows that share a
        /// parent, not across the whole tree.
        /// </summary>
        private void BuildTableString(ILogDetailData[] items, int depth)
        {
            var childrenColumnWidths = new int[_numCols];
            var childrenFormattedTable = new string[items.Length, _numCols];

            ComputeCellValuesAndColumnWidths(items, childrenColumnWidths, childrenFormattedTable);
            AppendTable(items, depth, childrenColumnWidths, childrenFormattedTable);
        }

        /// <summary>
        /// A cell becomes 'Header: value' when both are non-empty, the bare value when only the
        /// value is set, or empty otherwise; e.g. header Name with cells A and Beta gives texts of
        /// 7 and 10 characters and a column width of 10. Hidden rows are measured here too, so they
        /// still widen their columns.
        /// </summary>
        private void ComputeCellValuesAndColumnWidths(ILogDetailData[] items, int[] childrenColumnWidths,
            string[,] childrenFormattedTable)
        {
            var childrenRow = 0;
            foreach (var child in items)
            {
                var columnNumber = 0;
                foreach (var cell in child.Values)
                {
                    string cellText;

                    // Show the header along with the cell value
                    if (!string.IsNullOrEmpty(_columnHeaders[columnNumber]) && !string.IsNullOrEmpty(cell))
                    {
                        cellText = _columnHeaders[columnNumber] + ": " + cell;
                    }
                    else if(!string.IsNullOrEmpty(cell))
                    {
                        cellText = cell;
                    }
                    else 
                    {
                        cellText = string.Empty;
                    }
                    childrenColumnWidths[columnNumber] = Math.Max(childrenColumnWidths[columnNumber], cellText.Length);
                    childrenFormattedTable[childrenRow, columnNumber] = cellText;

                    columnNumber++;
                }

                childrenRow++;
            }
        }
        
        private void AppendTable(ILogDetailData[] items, int depth, int[] childrenColumnWidths, string[,] childrenFormattedTable)
        {
            var childrenRow = 0;
            foreach (var child in items)
            {
                if (!child.IsAdditionalDetail || _showAdditionalDetails)
                {
                    AppendRow(childrenRow, depth, childrenColumnWidths, childrenFormattedTable);
                    // Children count as additional details when the row marks them so and has any,
                    // or when any single child is flagged itself; the && is evaluated before the
                    // ||.
                    var treatChildrenAsAdditionalDetails = child.ChildrenAreAdditionalDetails &&
                                                           child.Children.Any() ||
                                                           child.Children.Any(x => x.IsAdditionalDetail);
                    if (!_showAdditionalDetails && treatChildrenAsAdditionalDetails)
                    {
                        // The ellipsis marker shows that hidden details exist beneath this row.
                        _stringBuilder.Append(LogEntry.AdditionalDetailsEllipsis);
                    }
                    _stringBuilder.AppendLine();
                    
                    // Recurses into children unless the row marks them all as additional details
                    // and those are hidden; individually flagged children are filtered again
                    // inside the recursion.
                    if (_showAdditionalDetails || !child.ChildrenAreAdditionalDetails)
                    {
                        BuildTableString(child.Children.ToArray(), depth + 1);
                    }
                }

                // Advances for hidden rows too, keeping the index aligned with the rows of the
                // formatted table.
                childrenRow++;
            }
        }

        /// <summary>
        /// Each column but the last is padded to its width plus a 3-space gutter, e.g. width 10 and
        /// text of 7 adds 6 spaces; the last column is written unpadded, so no trailing spaces are
        /// added.
        /// </summary>
        private void AppendRow(int row, int depth, int[] childrenColumnWidths, string[,] childrenFormattedTable)
        {
            _stringBuilder.Append(new string(' ', depth * IndentWidth));

            for (var col = 0; col < _numCols - 1; col++)
            {
                var spaceToAdd = childrenColumnWidths[col] - childrenFormattedTable[row, col].Length + IndentWidth;
                var value = childrenFormattedTable[row, col] + new string(' ', spaceToAdd);
                _stringBuilder.Append(value);
            }

            _stringBuilder.Append(childrenFormattedTable[row, _numCols - 1]);
        }
    }
}
