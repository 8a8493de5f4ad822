/*
 * Kinds of package relationship, matching Debian-style control fields such as Depends and
 * Pre-Depends.
 */
namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public enum Relation
    {
        Depends,
        Recommends,
        Suggests,
        Conflicts,
        Provides,
        Replaces,
        Supplements,
        Enhances,
        Breaks,
        PreDepends,
    }
}
