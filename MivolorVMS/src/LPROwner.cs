/*
 * Holds a vehicle owner record whose string fields are never null, because each setter turns null
 * into an empty string, and a list of group IDs. The copy constructor, Clone and Equals cover
 * every field, and group IDs are compared in order. GetName builds a display name from the three
 * name parts. GetGroupsString and GetGroupColors resolve the owner's GroupIDs against a list of
 * LPRGroup objects supplied by the caller.
 */
using System;
using System.Text;
using System.Drawing;
using System.Collections.Generic;

namespace Mivolor.VMS
{
    [Serializable]
    public class LPROwner : BaseObject, INamedObject
    {
        /// <summary>
        /// Each backing field starts empty and its setter replaces null with an empty string. This
        /// lets Equals and GetName compare and test the values without null checks.
        /// </summary>
        private string _firstName = String.Empty;
        private string _familyName = String.Empty;
        private string _middleName = String.Empty;
        private string _plate = String.Empty;
        private string _model = String.Empty;
        private string _vinCode = String.Empty;
        private string _workPlace = String.Empty;
        private string _position = String.Empty;
        private string _phone = String.Empty;
        private string _description = String.Empty;
        /// <summary>
        /// The getter returns the live list, so callers can add or remove IDs directly. The setter
        /// replaces null with a new empty list.
        /// </summary>
        private List<Guid> _groupIds = new List<Guid>();

        /// <summary>
        /// Owner first name.
        /// </summary>
        public string FirstName
        {
            get { return _firstName; }
            set { _firstName = value ?? String.Empty; }
        }

        /// <summary>
        /// Owner family name.
        /// </summary>
        public string FamilyName
        {
            get { return _familyName; }
            set { _familyName = value ?? String.Empty; }
        }

        /// <summary>
        /// Owner middle name.
        /// </summary>
        public string MiddleName
        {
            get { return _middleName; }
            set { _middleName = value ?? String.Empty; }
        }

        /// <summary>
        /// Owner plate number.
        /// </summary>
        public string Plate
        {
            get { return _plate; }
            set { _plate = value ?? String.Empty; }
        }

        /// <summary>
        /// Owner car model.
        /// </summary>
        public string Model
        {
            get { return _model; }
            set { _model = value ?? String.Empty; }
        }

        /// <summary>
        /// Owner vin code.
        /// </summary>
        public string VinCode
        {
            get { return _vinCode; }
            set { _vinCode = value ?? String.Empty; }
        }

        /// <summary>
        /// Owner work place.
        /// </summary>
        public string WorkPlace
        {
            get { return _workPlace; }
            set { _workPlace = value ?? String.Empty; }
        }

        /// <summary>
        /// Owner job position.
        /// </summary>
        public string Position
        {
            get { return _position; }
            set { _position = value ?? String.Empty; }
        }

        /// <summary>
        /// Owner phone number.
        /// </summary>
        public string Phone
        {
            get { return _phone; }
            set { _phone = value ?? String.Empty; }
        }

        /// <summary>
        /// Owner additional info.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value ?? String.Empty; }
        }

        /// <summary>
        /// Groups of the owner. 
        /// </summary>
        public List<Guid> GroupIDs
        {
            get { return _groupIds; }
            set { _groupIds = value ?? new List<Guid>(); }
        }

        /// <summary>
        /// Read-only and recomputed from the name parts on every read, so it always reflects the
        /// current names.
        /// </summary>
        public string Name
        {
            get { return GetName(); }
        }

        public LPROwner()
        {
        }

        public LPROwner(LPROwner owner)
            : base(owner)
        {
            FirstName = owner.FirstName;
            FamilyName = owner.FamilyName;
            MiddleName = owner.MiddleName;
            Plate = owner.Plate;
            Model = owner.Model;
            VinCode = owner.VinCode;
            WorkPlace = owner.WorkPlace;
            Position = owner.Position;
            Phone = owner.Phone;
            Description = owner.Description;
            // The group ID list is copied into a new list, so changing the clone's list does not
            // affect the source; Guid items copy by value.
            GroupIDs = owner.GroupIDs.CreateItemsCopy();
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
                return false;

            var temp = (LPROwner)obj;

            // String comparisons here are exact and case-sensitive. AreItemsEqual compares
            // GroupIDs in order, so the same IDs in a different order make the owners unequal.
            return FirstName == temp.FirstName &&
                   FamilyName == temp.FamilyName &&
                   MiddleName == temp.MiddleName &&
                   Plate == temp.Plate &&
                   Model == temp.Model &&
                   VinCode == temp.VinCode &&
                   WorkPlace == temp.WorkPlace &&
                   Position == temp.Position &&
                   Phone == temp.Phone &&
                   Description == temp.Description &&
                   GroupIDs.AreItemsEqual(temp.GroupIDs);
        }

        /// <summary>
        /// Hashing on ID alone stays consistent with Equals, because equal owners always share an
        /// ID.
        /// </summary>
        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        public override object Clone()
        {
            return new LPROwner(this);
        }

        /// <summary>
        /// Appends the family, first and middle names in that order, separated by single spaces and
        /// skipping empty parts. For example, family "Smith", first "John" and no middle name give
        /// "Smith John"; with only "John" set, the result is "John" with no leading space.
        /// </summary>
        public string GetName()
        {
            StringBuilder ret = new StringBuilder();

            if (!string.IsNullOrEmpty(FamilyName))
                ret.Append(FamilyName);

            if (!string.IsNullOrEmpty(FirstName))
            {
                if (ret.Length > 0)
                    ret.Append(" ");

                ret.Append(FirstName);
            }

            if (!string.IsNullOrEmpty(MiddleName))
            {
                if (ret.Length > 0)
                    ret.Append(" ");

                ret.Append(MiddleName);
            }

            return ret.ToString();
        }

        /// <summary>
        /// Output follows the order of allGroups, not of GroupIDs, and IDs with no matching group
        /// are ignored. For example, groups Staff and Guests, with the owner in both, give "Staff,
        /// Guests". A null allGroups throws NullReferenceException when enumerated.
        /// </summary>
        public string GetGroupsString(List<LPRGroup> allGroups)
        {
            StringBuilder groupNames = new StringBuilder();

            foreach (LPRGroup group in allGroups)
            {
                if (GroupIDs.Contains(group.ID))
                {
                    if (groupNames.Length > 0)
                        groupNames.Append(", ");

                    groupNames.Append(group.Name);
                }
            }

            return groupNames.ToString();
        }

        /// <summary>
        /// Collects distinct colours of the owner's groups in allGroups order; a maxCount of zero
        /// or less means no limit. For example, groups coloured red, red, blue and green with
        /// maxCount 2 give [red, blue].
        /// </summary>
        public List<Color> GetGroupColors(List<LPRGroup> allGroups, int maxCount = -1)
        {
            List<Color> groupColors = new List<Color>();

            foreach (LPRGroup group in allGroups)
            {
                if ((GroupIDs.Contains(group.ID)) && (!groupColors.Contains(group.Color)))
                {
                    groupColors.Add(group.Color);

                    // The limit is checked right after each add, so the list never grows past
                    // maxCount.
                    if ((maxCount > 0) && (groupColors.Count == maxCount))
                        break;
                }
            }

            return groupColors;
        }
    }
}
