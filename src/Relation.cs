/*
 * Kinds for IPackageRelationship.Relation; the default value is Depends, the zero member.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    public enum Relation
    {
        Depends,
        Recommends,
        Suggests
    }
}
