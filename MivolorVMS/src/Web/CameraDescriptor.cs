/*
 * Holds a camera's ID, display name and disabled flag. Name never returns null because its setter,
 * also used by the constructor, stores string.Empty instead of null.
 */
using System;

namespace Mivolor.VMS.Web
{
    public class CameraDescriptor
    {
        private string _name = string.Empty;

        public CameraDescriptor() { }

        public CameraDescriptor(Guid id, string name)
        {
            this.ID = id;
            this.Name = name;
        }

        public Guid ID { get; set; }

        public string Name
        {
            get { return this._name; }
            set { this._name = value == null ? string.Empty : value; }
        }

        public bool Disabled { get; set; }
    }
}
