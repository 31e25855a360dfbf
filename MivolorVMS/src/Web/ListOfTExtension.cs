using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivolor.VMS.Web
{
    public static class ListOfTExtension
    {
        /// <summary>
        /// Determines whether the specified list is same as current one.
        /// </summary>
        /// <typeparam name="T">List value type.</typeparam>
        /// <param name="thisList">Current list.</param>
        /// <param name="list">List to compare with.</param>
        /// <returns><c>True</c> if the sequences are same.</returns>
        /// <exception cref="ArgumentNullException">Argument is <c>null</c>.</exception>
        public static bool AreItemsEqual<T>(this IList<T> thisList, IList<T> list)
        {
            // Both lists must be non-null, even when comparing a list with itself.
            if (thisList == null || list == null)
            {
                throw new ArgumentNullException();
            }

            if (ReferenceEquals(thisList, list))
            {
                return true;
            }

            // Comparison is ordered: the same items in a different order give false.
            if (thisList.Count != list.Count)
            {
                return false;
            }

            for (int i = 0; i < thisList.Count; i++)
            {
                // Items of thisList must be non-null, because Equals is called on them. A null
                // item in list only yields false.
                if (!thisList[i].Equals(list[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
