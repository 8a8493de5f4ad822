using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Represents additional details about a <see cref="LogEntry"/>.
    /// </summary>
    public class LogDetails : ILogDetails
    {
        /// <summary>
        /// The single header becomes a one-element array, even when it is null.
        /// </summary>
        private LogDetails(
            string columnHeader,
            IEnumerable<ILogDetailData> roots)
        {
            ColumnHeaders = new[] { columnHeader };
            // Roots are copied into a new list, so callers can keep or reuse their own sequence.
            Roots = roots.ToList();
        }

        private LogDetails(
            IEnumerable<string> columnHeaders,
            IEnumerable<ILogDetailData> roots)
        {
            ColumnHeaders = columnHeaders;
            Roots = roots.ToList();
        }

        /// <summary>
        /// Gets the column headers for a details which can store tables of data.
        /// </summary>
        public IEnumerable<string> ColumnHeaders { get; }

        /// <inheritdoc />
        public ICollection<ILogDetailData> Roots { get; }

        /// <summary>
        /// Creates a LogDetails object containing a single string as its details.
        /// </summary>
        public static LogDetails CreateString(string details) => CreateString(null, details, false);

        public static LogDetails CreateString(string header, string details, bool isAdditionalDetail = false)
        {
            return new LogDetails(header, new[]
            {
                new LogDetailData(new [] { details }, isAdditionalDetail: isAdditionalDetail),
            });
        }

        /// <summary>
        /// Creates a LogDetails object containing a list of strings as its details.
        /// </summary>
        public static LogDetails CreateList(IEnumerable<string> list, bool isAdditionalDetail = false) => CreateList(null, list, isAdditionalDetail);

        public static LogDetails CreateList(string header, IEnumerable<string> list, bool isAdditionalDetail = false)
        {
            var roots = list.Select(row => new LogDetailData(row, isAdditionalDetail: isAdditionalDetail)).Cast<ILogDetailData>().ToList();
            return new LogDetails(header, roots);
        }

        public static LogDetails CreateList(string header, IEnumerable<ILogDetailData> list)
        {
            return new LogDetails(header, list);
        }

        /// <summary>
        /// Creates a LogDetails object containing a table as its details.
        /// </summary>
        public static LogDetails CreateTable(IEnumerable<IEnumerable<string>> table, bool isAdditionalDetail = false)
        {
            // Headers are an array of nulls, one per cell of the first row. For example, rows of 2
            // values give new string[2]. An empty or null table gives zero columns.
            return CreateTable(new string[table != null && table.Any() ? table.First().Count() : 0], table, isAdditionalDetail);
        }

        public static LogDetails CreateTable(IEnumerable<ILogDetailData> roots)
        {
            // The column count comes from the first root only, so an empty roots sequence throws
            // here.
            var columnCount = roots.First().Values.Count();
            string[] columnHeaders = new string[columnCount];
            return CreateTable(columnHeaders, roots);
        }

        public static LogDetails CreateTable(IEnumerable<string> headers, IEnumerable<IEnumerable<string>> table, bool isAdditionalDetail = false)
        {
            var roots = table.Select(row => new LogDetailData(row, isAdditionalDetail: isAdditionalDetail)).Cast<ILogDetailData>().ToList();
            return CreateTable(headers, roots);
        }

        public static LogDetails CreateTable(IEnumerable<string> headers, IEnumerable<ILogDetailData> roots)
        {
            return new LogDetails(headers, roots);
        }

        /// <summary> Creates a LogDetails object containing a list of nested details, flattened for logging purpose.</summary>
        public static LogDetails CreateList(IEnumerable<ILogDetailsPayload> payloads)
        {
            var details = new List<LogDetailData>();
            foreach (var payload in payloads)
            {
                // Each payload becomes one node whose children are its additional-detail lines, so
                // the nesting is kept one level deep.
                var detailData = new LogDetailData(new[] { payload.Message }, payload.AdditionalDetails.Select(detail => new LogDetailData(detail)));
                details.Add(detailData);
            }

            // Uses an empty header rather than null.
            return CreateList(string.Empty, details);
        }

        /// <inheritdoc />
        public override string ToString() => ToString(true);

        /// <inheritdoc />
        public string ToString(bool showAdditionalDetails) => new LogDetailsStringBuilder().SetLogDetails(this).SetShowAdditionalDetails(showAdditionalDetails).Build();
    }
}
