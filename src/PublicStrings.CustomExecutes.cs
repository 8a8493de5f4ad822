/*
 * Holds the message for rejecting a top-level input item; {0} is the format placeholder for that
 * item.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    static partial class PublicStrings
    {
        #region CustomExecutes

        public const string CannotAddTopLevelInputItem = "Cannot add '{0}' as a top-level input item.";

        #endregion
    }
}
