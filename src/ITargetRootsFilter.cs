namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Architecture filter on target roots. Filter is a predicate on object, in the shape a WPF
    /// collection view expects.
    /// </summary>
    public interface ITargetRootsFilter
    {
        /// <summary>
        /// Returns a copy of the collection using the specified filter predicate.
        /// </summary>
        /// <remarks>
        /// Use for PackageBuilder binary architecture x86 and x64 filtering.
        /// </remarks>
        string Architecture { get; set; }

        /// <summary>
        /// Predicate for filtering items out of an enumeration.
        /// </summary>
        /// <remarks>
        /// This is WPF-compatible design.
        /// </remarks>
        bool Filter(object item);
    }
}
