/*
 * Converts in both directions between the package-management compare operator and the engine's
 * Constraint value. Each of the six known values maps one-to-one, and any other value throws
 * ArgumentException. The equal-condition operator pairs with Constraint.NotSet, while the
 * strictly-equal operator pairs with Constraint.Equal. Also provides reflection helpers that read
 * an attribute from an enum member and list all values of an enum type.
 */
using NationalInstruments.PackageBuilder.Engine.Models;
using NationalInstruments.PackageManagement.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace NationalInstruments.PackageBuilder.Engine
{
    public static class EnumExtensions
    {
        public static Constraint ToConstraint(this NIPkgCompareOperatorType niPkgCompareOperatorType)
        {
            switch (niPkgCompareOperatorType)
            {
                case NIPkgCompareOperatorType.NIPKG_EQUAL_CONDITION:
                    // The equal-condition operator maps to NotSet rather than Equal, and the
                    // reverse switch sends NotSet back to it, so a round trip keeps the value.
                    return Constraint.NotSet;
                case NIPkgCompareOperatorType.NIPKG_STRICTLY_EQUAL:
                    return Constraint.Equal;

                case NIPkgCompareOperatorType.NIPKG_STRICTLY_LATER:
                    return Constraint.StrictlyLater;
                case NIPkgCompareOperatorType.NIPKG_LATER_OR_EQUAL:
                    return Constraint.LaterOrEqual;

                case NIPkgCompareOperatorType.NIPKG_STRICTLY_EARLIER:
                    return Constraint.StrictlyEarlier;
                case NIPkgCompareOperatorType.NIPKG_EARLIER_OR_EQUAL:
                    return Constraint.EarlierOrEqual;
                default:
                    throw new ArgumentException($"Not supported {nameof(NIPkgCompareOperatorType)}: {niPkgCompareOperatorType}");
            }
        }
        public static NIPkgCompareOperatorType ToNIPkgCompareOperatorType(this Constraint constraint)
        {
            switch (constraint)
            {
                case Constraint.NotSet:
                    return NIPkgCompareOperatorType.NIPKG_EQUAL_CONDITION;
                case Constraint.Equal:
                    return NIPkgCompareOperatorType.NIPKG_STRICTLY_EQUAL;

                case Constraint.StrictlyLater:
                    return NIPkgCompareOperatorType.NIPKG_STRICTLY_LATER;
                case Constraint.LaterOrEqual:
                    return NIPkgCompareOperatorType.NIPKG_LATER_OR_EQUAL;

                case Constraint.StrictlyEarlier:
                    return NIPkgCompareOperatorType.NIPKG_STRICTLY_EARLIER;
                case Constraint.EarlierOrEqual:
                    return NIPkgCompareOperatorType.NIPKG_EARLIER_OR_EQUAL;
                default:
                    throw new ArgumentException($"Not supported {nameof(Constraint)}: {constraint}");
            }
        }

        /// <summary>
        /// This looks up the member whose name is the value's ToString text. An undefined numeric
        /// value or a combined flags value has no such member, so First throws. When the member
        /// exists but lacks the attribute, the result is null.
        /// </summary>
        public static TAttribute GetAttribute<TAttribute>(this Enum @enum)
            where TAttribute : Attribute => @enum.GetType().GetMember(@enum.ToString()).First()
                .GetCustomAttribute<TAttribute>();

        public static IEnumerable<TEnum> GetValues<TEnum>()
            where TEnum : struct
        {
            // The struct constraint alone admits any value type, so the enum check has to happen
            // at run time.
            if (!typeof(TEnum).IsEnum)
            {
                throw new ArgumentException($"{typeof(TEnum)} is not an enumeration type.");
            }

            // Enum.GetValues returns the values sorted by their numeric value, not by where they
            // are declared.
            return Enum.GetValues(typeof(TEnum)).Cast<TEnum>();
        }

        /// <summary>
        /// The receiver value is ignored; only the TEnum type argument decides what is returned.
        /// </summary>
        public static IEnumerable<TEnum> GetValues<TEnum>(this Enum @enum)
            where TEnum : struct => GetValues<TEnum>();
    }
}
