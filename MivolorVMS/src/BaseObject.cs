/*
 * Gives objects a Guid identity: equality and hash code rest on ID plus the exact runtime type,
 * and Clone goes through a protected copy constructor that derived classes chain to. The static
 * Search scans any enumerable for the first IObject with a given ID.
 */
using System;
using System.Collections.Generic;

namespace Mivolor.VMS
{
    [Serializable]
    public class BaseObject : IObject, ICloneable
    {
        public Guid ID { get; set; }

        public bool IsIdEmpty
        {
            get { return ID == Guid.Empty; }
        }

        public BaseObject()
        {
        }

        public BaseObject(Guid id)
        {
            this.ID = id;
        }

        /// <summary>
        /// Copy constructor that derived classes chain to, so each level copies only its own
        /// fields. A null source throws before any field is read.
        /// </summary>
        protected BaseObject(BaseObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException();

            ID = obj.ID;
        }

        #region ICloneable Members

        public virtual object Clone()
        {
            return new BaseObject(this);
        }

        #endregion

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            // Comparing GetType() keeps a base object and a derived object with the same ID
            // unequal. Derived Equals overrides rely on this: once base.Equals returns true, their
            // cast to their own type cannot fail.
            if (obj == null || GetType() != obj.GetType())
                return false;

            var temp = (BaseObject) obj;

            return ID == temp.ID;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        /// <summary>
        /// Linear scan that returns the first match and null when nothing matches. Items that are
        /// not IObject are skipped, and an item whose ID is Guid.Empty matches an empty id.
        /// </summary>
        public static IObject Search(System.Collections.IEnumerable objects, Guid id)
        {
            if (objects == null)
                throw new ArgumentNullException();

            foreach (object item in objects)
            {
                var obj = item as IObject;

                if (obj != null && obj.ID == id)
                    return obj;
            }

            return null;
        }

        /// <summary>
        /// Get object identifier.
        /// </summary>
        /// <param name="bo">Object</param>
        /// <returns>Object identifier.</returns>
        public static Guid GetObjectID(BaseObject bo)
        {
            return (bo != null) ? bo.ID : Guid.Empty;
        }
    }
}
