/*
 * Adds a Name to BaseObject that is never null, because the setter turns null into an empty
 * string. Equality adds an exact name match to the base ID and type check, and the hash stays on
 * ID. The static Search finds an INamed by name, ignoring case and surrounding whitespace.
 */
using System;
using System.Collections.Generic;

namespace Mivolor.VMS
{
    [Serializable]
    public class NamedObject : BaseObject, INamedObject
    {
        private string _name = String.Empty;

        public string Name
        {
            get { return _name; }
            set { _name = value ?? String.Empty; }
        }

        public NamedObject()
        {
        }

        public NamedObject(Guid id, string name)
        {
            ID = id;
            // Assigning through the property means a null name is stored as an empty string.
            Name = name;
        }

        protected NamedObject(NamedObject obj)
            : base(obj)
        {
            Name = obj.Name;
        }

        #region ICloneable Members

        public override object Clone()
        {
            return new NamedObject(this);
        }

        #endregion

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
                return false;

            var temp = (NamedObject) obj;

            // This comparison is exact and case-sensitive, unlike Search, so "Gate" and "gate" are
            // unequal here but match there.
            return Name == temp.Name;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        public static INamed Search(System.Collections.IEnumerable objects, string name)
        {
            if (objects == null || name == null)
                throw new ArgumentNullException();

            // The name is normalised once; each candidate is lowercased with the current culture
            // and trimmed the same way, so " Gate " matches "gate". The first match wins, and
            // items that are not INamed are skipped.
            name = name.ToLower().Trim();

            foreach (object item in objects)
            {
                var obj = item as INamed;

                if (obj != null && obj.Name.ToLower().Trim() == name)
                    return obj;
            }

            return null;
        }

        /// <summary>
        /// Get object name.
        /// </summary>
        /// <param name="obj">Object.</param>
        /// <returns>Object name.</returns>
        public static string GetObjectName(INamed obj)
        {
            // A null object gives an empty string rather than null.
            return (obj != null) ? obj.Name : string.Empty;
        }
    }
}
