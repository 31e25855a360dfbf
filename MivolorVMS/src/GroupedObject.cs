using System;
using System.Collections.Generic;

namespace Mivolor.VMS
{
    [Serializable]
    public class GroupedObject : NamedObject, IGroupedObject
    {
        public Guid GroupID { get; set; }

        public bool IsGroupIdEmpty
        {
            get { return GroupID == Guid.Empty; }
        }

        public GroupedObject()
        {
        }

        protected GroupedObject(GroupedObject obj)
            : base(obj)
        {
            GroupID = obj.GroupID;
        }

        public override object Clone()
        {
            return new GroupedObject(this);
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
                return false;

            var temp = (GroupedObject) obj;

            return GroupID == temp.GroupID;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        /// <summary>
        /// Builds full name of the object (in form of "Path1::Path2::Path3::...::ObjectName") using provided collection of grouped objects.
        /// </summary>
        /// <param name="groupedObjects">Enumeration of grouped objects.</param>
        /// <param name="objectId">Object identifier.</param>
        /// <returns>Full name of the grouped object.</returns>
        public static string BuildFullName(System.Collections.IList groupedObjects, Guid objectId)
        {
            if (groupedObjects == null)
                throw new ArgumentNullException();

            GroupedObject obj = BaseObject.Search(groupedObjects, objectId) as GroupedObject;

            string ret = string.Empty;

            while (obj != null && obj.ID != Guid.Empty)
            {
                if (ret == string.Empty)
                    ret = obj.Name;
                else
                    ret = obj.Name + "::" + ret;

                obj = BaseObject.Search(groupedObjects, obj.GroupID) as GroupedObject;
            }

            return ret;
        }

        /// <summary>
        /// Checks if the specified group identifier is in the object's identifier list
        /// </summary>
        /// <param name="groups">List of groups</param>
        /// <param name="elementGroupId">Group identifier to check</param>
        /// <returns>True If the specified group identifier is in the object's identifier list</returns>
        public bool InSubGroup(GroupedObject[] groups, Guid elementGroupId)
        {
            if (groups == null)
                throw new ArgumentNullException();

            List<GroupedObject> allObjects = new List<GroupedObject>();
            allObjects.Add(this);

            while (allObjects.Count > 0)
            {
                GroupedObject obj = allObjects[0];
                allObjects.Remove(obj);

                if (elementGroupId == obj.ID)
                    return true;

                //Grab all children
                foreach (GroupedObject item in groups)
                {
                    if (item.GroupID == obj.ID)
                        allObjects.Add(item);
                }
            }

            return false;
        }

        /// <summary>
        /// Get all items that are not children of this group
        /// </summary>
        /// <param name="allObjects">All available grouped objects</param>
        /// <returns>List of grouped objects that are not the provided group's children</returns>
        public List<GroupedObject> GetAllNotChilds(GroupedObject[] allObjects)
        {
            if (allObjects == null)
                throw new ArgumentNullException();

            if (ID == Guid.Empty)
                return new List<GroupedObject>();
            
            List<GroupedObject> notChilds = new List<GroupedObject>(allObjects);
            List<GroupedObject> subObjects = new List<GroupedObject>();
            subObjects.Add(this);

            while (subObjects.Count > 0)
            {
                GroupedObject obj = subObjects[0];
                subObjects.RemoveAt(0);

                notChilds.Remove(obj);

                //Grab all children
                foreach (GroupedObject item in notChilds)
                {
                    if (item.GroupID == obj.ID)
                        subObjects.Add(item);
                }
            }

            return notChilds;
        }

        /// <summary>
        /// Checks if the specified provided group is not this group or current group's child
        /// </summary>
        /// <param name="allObjects">All available grouped objects</param>
        /// <param name="parent">Parent to check</param>
        /// <returns>True in case of success, otherwise - false</returns>
        public bool IsParentValid(GroupedObject[] allObjects, GroupedObject parent)
        {
            if (allObjects == null)
                throw new ArgumentNullException();

            if (ID == Guid.Empty || parent == null)
                return true;

            return ID != parent.ID && !InSubGroup(allObjects, parent.ID);
        }
    }
}
