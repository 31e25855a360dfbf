/*
 * A named group that carries a display colour. Equality adds Color to the ID, type and name checks
 * of the base, while the hash uses ID alone, so equal groups still hash alike.
 */
using System;
using System.Drawing;

namespace Mivolor.VMS
{
    [Serializable]
    public class LPRGroup : NamedObject
    {
        /// <summary>
        /// Group color.
        /// </summary>
        public Color Color { get; set; }

        public LPRGroup()
        {
        }

        /// <summary>
        /// Copy constructor used by Clone; a null group throws ArgumentNullException from the
        /// BaseObject constructor.
        /// </summary>
        public LPRGroup(LPRGroup group)
            : base(group)
        {
            Color = group.Color;
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
                return false;

            var temp = (LPRGroup)obj;

            return Color == temp.Color;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        public override object Clone()
        {
            return new LPRGroup(this);
        }
    }
}
