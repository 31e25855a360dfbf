/*
 * Extension helpers over lists, arrays and enumerables. ID and name lookups delegate to
 * BaseObject.Search and NamedObject.Search, one copy helper clones reference-type items, and the
 * other copy helpers copy value-type items. The rest are filtering, comparison, min/max and index
 * utilities. Most throw ArgumentNullException on a null source, but RemoveLast,
 * ElementAtOrDefault, AddIfNotNull, AddIfNotEmpty and ForEach instead return false, return the
 * default, or do nothing.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Mivolor.VMS
{
    public static class ListOfTExtension
    {
        /// <summary>Removes the last element of the <see cref="List{T}"></see>.</summary>
        /// <returns>true if item is successfully removed; otherwise, false.</returns>
        public static bool RemoveLast<T>(this IList<T> list)
        {
            // A null or empty list is reported as false instead of throwing.
            if (list == null || list.Count == 0)
                return false;

            list.RemoveAt(list.Count - 1);

            return true;
        }

        /// <summary>Safely returns an element at the specified index location.</summary>
        /// <returns>Element value or defaultValue.</returns>
        public static T ElementAtOrDefault<T>(this IList<T> list, int index, T defaultValue)
        {
            // Any index outside 0 to Count-1 returns the supplied default; for example, index 3 in
            // a list of 3 items does.
            if (list == null || index < 0 || index >= list.Count)
                return defaultValue;

            return list[index];
        }

        public static T Search<T>(this List<T> list, Guid id)
            where T : class, IObject
        {
            // Returns null both when no item has the ID and when the matching item is not a T; a
            // null list throws from BaseObject.Search.
            return BaseObject.Search(list, id) as T;
        }

        /// <summary>
        /// Get only unique identifiers which are not Guid.Empty from provided collection.
        /// </summary>
        /// <param name="identifiers">List of object identifiers.</param>
        /// <returns>List of only unique not empty object identifiers.</returns>
        public static List<Guid> GetUniqueNotEmpty(this List<Guid> identifiers)
        {
            if (identifiers == null)
                throw new ArgumentNullException();

            List<Guid> ret = new List<Guid>();

            foreach (Guid id in identifiers)
            {
                if ((id != Guid.Empty) && (!ret.Contains(id)))
                    ret.Add(id);
            }

            return ret;
        }

        public static T Search<T>(this List<T> list, string name)
            where T : class, INamed
        {
            // Matching ignores case and surrounding whitespace, as done in NamedObject.Search; a
            // null name throws there.
            return NamedObject.Search(list, name) as T;
        }

        /// <summary>
        /// Produces one new GroupedObject per item, with the same ID and with Name set to the full
        /// path from BuildFullName. For example, "Cam1" inside "Floor1" inside "Building" gives
        /// "Building::Floor1::Cam1". GroupID is left empty on the results.
        /// </summary>
        public static List<GroupedObject> GetFullnameDescriptions<T>(this List<T> list)
            where T : GroupedObject
        {
            List<GroupedObject> descriptions = new List<GroupedObject>();

            foreach (GroupedObject obj in list)
            {
                descriptions.Add(new GroupedObject { ID = obj.ID, Name = GroupedObject.BuildFullName(list, obj.ID) });
            }

            return descriptions;
        }
        
        /// <summary>
        /// Creates copy of IList<ICloneable>. Returns new List<T> object with cloned elements from input List<>.
        /// </summary>
        /// <param name="list">Source List<> object.</param>
        /// <returns>Copy of List<> object (with cloned each element of old List<> object).</returns>
        public static List<T> CloneAllItems<T>(this List<T> list)
            where T : class, ICloneable
        {
            if (list == null)
                throw new ArgumentNullException();

            List<T> ret = new List<T>();

            foreach (T item in list)
            {
                ret.Add((T)item.Clone());
            }

            return ret;
        }

        /// <summary>
        /// Items are value types, so the new list is independent of the source.
        /// </summary>
        public static List<T> CreateItemsCopy<T>(this List<T> list)
            where T : struct
        {
            if (list == null)
                throw new ArgumentNullException();

            return new List<T>(list);
        }

        public static T[] CreateItemsCopy<T>(this T[] array)
            where T : struct
        {
            if (array == null)
                throw new ArgumentNullException();

            T[] ret = new T[array.Length];
            Array.Copy(array, ret, array.Length);

            return ret;
        }

        /// <summary>
        /// Copies sourceLength items starting at sourceIndex; for example, (1, 3) on a 5-item array
        /// gives items 1 to 3. A range that runs past the array end makes Array.Copy throw.
        /// </summary>
        public static T[] CreateItemsCopy<T>(this T[] array, int sourceIndex, int sourceLength)
            where T : struct
        {
            if (array == null)
                throw new ArgumentNullException();

            T[] ret = new T[sourceLength];
            Array.Copy(array, sourceIndex, ret, 0, sourceLength);

            return ret;
        }

        /// <summary>
        /// Keeps only items that are a T, dropping nulls and items of other types. For example,
        /// [NamedObject, "text", null] with T = NamedObject gives a single item.
        /// </summary>
        public static List<T> Convert<T>(this System.Collections.IList list)
            where T : class
        {
            if (list == null)
                throw new ArgumentNullException();

            List<T> ret = new List<T>();

            foreach (object item in list)
            {
                T obj = item as T;

                if (obj != null)
                    ret.Add(obj);
            }

            return ret;
        }

        /// <summary>
        /// Intersection that keeps thisList's order and duplicates, matched with Equals through
        /// IndexOf. For example, [1, 2, 2, 3] And [2, 3] gives [2, 2, 3]. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public static List<T> And<T>(this List<T> thisList, List<T> list)
        {
            List<T> result = new List<T>();

            foreach (T item in thisList)
            {
                if (list.IndexOf(item) != -1)
                    result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Compares items of two lists requiring items in both lists to be equal and in the same order.
        /// </summary>
        /// <param name="thisList">This items list.</param>
        /// <param name="list">Additional items list.</param>
        /// <returns>True if all items between two lists are equal, False in reverse case.</returns>
        public static bool AreItemsEqual<T>(this IList<T> thisList, IList<T> list)
        {
            if (thisList == null || list == null)
                throw new ArgumentNullException();

            if (ReferenceEquals(thisList, list))
                return true;

            if (thisList.Count != list.Count)
                return false;

            for (int i = 0; i < thisList.Count; i++)
            {
                // Equals is called on the item from thisList, so a null item there throws
                // NullReferenceException.
                if (!thisList[i].Equals(list[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>Returns first index of value in an array.</summary>
        /// <returns>Index of value or -1 if not found.</returns>
        public static int IndexOf<T>(this T[] array, T value)
        {
            if (array == null)
                throw new ArgumentNullException();

            for (int i = 0; i < array.Length; i++)
            {
                // Equals is called on the array element, so a null element before the match throws
                // NullReferenceException.
                if (array[i].Equals(value))
                    return i;
            }

            return -1;
        }

        public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        {
            return MinBy(source, selector, Comparer<TKey>.Default);
        }

        public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
        {
            if (source == null || selector == null || comparer == null)
                throw new ArgumentNullException();

            using (IEnumerator<TSource> enumerator = source.GetEnumerator())
            {
                // An empty source returns default(TSource), which for reference types cannot be
                // told apart from a null element.
                if (!enumerator.MoveNext())
                    return default(TSource);

                TSource min = enumerator.Current;
                TKey minKey = selector(min);

                while (enumerator.MoveNext())
                {
                    TSource candidate = enumerator.Current;
                    TKey candidateKey = selector(candidate);

                    // A strict less-than keeps the earliest of tied items; for example, keys 3, 1,
                    // 1 select the second element.
                    if (comparer.Compare(candidateKey, minKey) < 0)
                    {
                        min = candidate;
                        minKey = candidateKey;
                    }
                }

                return min;
            }
        }

        public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        {
            return MaxBy(source, selector, Comparer<TKey>.Default);
        }

        public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
        {
            if (source == null || selector == null || comparer == null)
                throw new ArgumentNullException();

            using (IEnumerator<TSource> enumerator = source.GetEnumerator())
            {
                // An empty source returns default(TSource) instead of throwing.
                if (!enumerator.MoveNext())
                    return default(TSource);

                TSource max = enumerator.Current;
                TKey maxKey = selector(max);

                while (enumerator.MoveNext())
                {
                    TSource candidate = enumerator.Current;
                    TKey candidateKey = selector(candidate);

                    // A strict greater-than keeps the earliest of tied maximums.
                    if (comparer.Compare(candidateKey, maxKey) > 0)
                    {
                        max = candidate;
                        maxKey = candidateKey;
                    }
                }

                return max;
            }
        }

        public static bool Replace<T>(this List<T> list, T oldValue, T newValue)
        {
            if (list == null)
                throw new ArgumentNullException();

            // Only the first occurrence, found with Equals, is replaced; false means the list is
            // unchanged.
            int index = list.IndexOf(oldValue);

            if (index != -1)
            {
                list[index] = newValue;
                return true;
            }

            return false;
        }

        public static bool AddIfNotNull<T>(this List<T> list, T value)
            where T : class
        {
            // A null list or a null value are both reported as false.
            if (value != null && list != null)
            {
                list.Add(value);
                return true;
            }

            return false;
        }

        public static bool AddIfNotEmpty(this List<Guid> list, Guid value)
        {
            // Guid.Empty is rejected, as is a null list.
            if (value != Guid.Empty && list != null)
            {
                list.Add(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Performs a given action for each list element.
        /// </summary>
        /// <typeparam name="T">Type of list element.</typeparam>
        /// <param name="list">List to enumerate (noncast).</param>
        /// <param name="action">The action to execute.</param>
        public static void ForEach<T>(this System.Collections.IList list, Action<T> action)
            where T : class
        {
            // A null list or action makes this a no-op, and items that are not a T are skipped
            // silently.
            if (list == null || action == null)
                return;

            foreach (object item in list)
            {
                T obj = item as T;

                if (obj != null)
                    action(obj);
            }
        }

        public static int FindIndex<T>(this IEnumerable<T> items, Func<T, bool> predicate)
        {
            if (items == null)
                throw new ArgumentNullException("items");

            if (predicate == null)
                throw new ArgumentNullException("predicate");

            // Counts the items before the first match, so the result is zero-based; for example,
            // [5, 8, 9] with x > 6 gives 1. No match gives -1.
            int retVal = 0;

            foreach (var item in items)
            {
                if (predicate(item))
                    return retVal;

                retVal++;
            }

            return -1;
        }
    }
}
