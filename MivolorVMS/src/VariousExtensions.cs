/*
 * Extension helpers for membership tests against a params list, four range tests that differ only
 * in which bounds are inclusive, substring and whitespace checks, clamping, nullable-bool tests
 * and enum flag checks. Every method is a stateless static that only compares its arguments, and
 * each NotIn is the plain negation of the matching In overload.
 */
using System;

namespace Mivolor.VMS
{
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Security.Cryptography;

    #region Extensions

    public static class VariousExtensions
    {
        /// <summary>
        /// Equals is called on thisObject, so a null reference value throws. A null list or a call
        /// with no list items returns false, so NotIn returns true for both.
        /// </summary>
        public static bool In<T>(this T thisObject, params T[] objectList)
        {
            if (objectList == null)
            {
                return false;
            }

            foreach (T item in objectList)
            {
                if (thisObject.Equals(item))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool NotIn<T>(this T thisObject, params T[] objectList)
        {
            return !In(thisObject, objectList);
        }

        /// <summary>
        /// string.Equals with the given comparison returns false for a null item. A null thisObject
        /// throws because Equals is called on it.
        /// </summary>
        public static bool In(this string thisObject, StringComparison comparison, params string[] objectList)
        {
            if (objectList == null)
            {
                return false;
            }

            foreach (string item in objectList)
            {
                if (thisObject.Equals(item, comparison))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool NotIn(this string thisObject, StringComparison comparison, params string[] objectList)
        {
            return !In(thisObject, comparison, objectList);
        }

        /// <summary>
        /// Null or empty returns true without trimming, and a string made only of spaces or tabs
        /// trims to length 0. For example, "  \t" gives true and " a " gives false.
        /// </summary>
        public static bool IsEmptyOrWhiteSpace(this string str)
        {
            return string.IsNullOrEmpty(str) || str.Trim().Length == 0;
        }

        public static bool BetweenEE<T>(this T thisObject, T fromValue, T toValue)
            where T : IComparable
        {
            return (thisObject.CompareTo(fromValue) > 0) && (thisObject.CompareTo(toValue) < 0);
        }

        public static bool BetweenEI<T>(this T thisObject, T fromValue, T toValue)
            where T : IComparable
        {
            return (thisObject.CompareTo(fromValue) > 0) && (thisObject.CompareTo(toValue) <= 0);
        }

        public static bool BetweenIE<T>(this T thisObject, T fromValue, T toValue)
            where T : IComparable
        {
            return (thisObject.CompareTo(fromValue) >= 0) && (thisObject.CompareTo(toValue) < 0);
        }

        public static bool BetweenII<T>(this T thisObject, T fromValue, T toValue)
            where T : IComparable
        {
            return (thisObject.CompareTo(fromValue) >= 0) && (thisObject.CompareTo(toValue) <= 0);
        }

        /// <summary>
        /// IndexOf returns 0 for an empty value, so an empty value always counts as contained.
        /// </summary>
        public static bool Contains(this string str, string value, StringComparison comparisonType)
        {
            return str.IndexOf(value, comparisonType) != -1;
        }

        public static bool ContainsOrdinalIgnoreCase(this string str, string value)
        {
            return str.IndexOf(value, StringComparison.OrdinalIgnoreCase) != -1;
        }

        /// <summary>
        /// Limit value to the specified range.
        /// </summary>
        /// <typeparam name="T">Value type.</typeparam>
        /// <param name="value">Value to be checked.</param>
        /// <param name="min">Minimal possible value.</param>
        /// <param name="max">Maximum possible value.</param>
        /// <returns>Returns original value if it is in the specified range, lower bound value if value is too small or higher bound value if value is too big.</returns>
        public static T LimitToRange<T>(this T value, T min, T max)
            where T : IComparable<T>
        {
            // The min check runs first, so if min is greater than max, a value below min gets min.
            // For example, 15.LimitToRange(0, 10) gives 10, and 7.LimitToRange(10, 5) gives 10.
            if (value.CompareTo(min) < 0)
            {
                return min;
            }
            if (value.CompareTo(max) > 0)
            {
                return max;
            }

            return value;
        }

        /// <summary>
        /// Only an explicit false gives false here. IsNullOrFalse below mirrors it, and only an
        /// explicit true gives false there.
        /// </summary>
        public static bool IsNullOrTrue(this bool? value)
        {
            return (value == null) || value.Value;
        }

        public static bool IsNullOrFalse(this bool? value)
        {
            return (value == null) || (value == false);
        }

        /// <summary>
        /// The string's first characters, at most maxLength of them.
        /// </summary>
        public static string CutString(this string str, int maxLength)
        {
            // A negative maxLength makes Substring throw, and a null str throws before any check.
            return str.Length > maxLength ? str.Substring(0, maxLength) : str;
        }

        /// <summary>
        /// Whether all bits of the flag are set in the value.
        /// </summary>
        public static bool IsSet(this Enum value, Enum flag)
        {
            // A flag whose value is zero is always reported as set.
            return value.HasFlag(flag);
        }
    }
    #endregion
}
