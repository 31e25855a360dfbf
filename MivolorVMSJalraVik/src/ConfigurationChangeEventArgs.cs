/*
 * Event data carrying the list of object operations from a configuration change, with a lookup by
 * object ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivolor.VMS.JalraVik
{
    public class ConfigurationChangeEventArgs : EventArgs
    {
        private List<ObjectOperation> _operations;

        public List<ObjectOperation> Operations
        {
            get { return _operations; }
        }


        public ConfigurationChangeEventArgs(List<ObjectOperation> operations)
        {
            if (operations == null)
                throw new ArgumentNullException();

            // The caller's list is kept by reference, so later changes to it show through
            // Operations.
            _operations = operations;
        }

        public bool ContainsOperationWithObjectID(Guid id)
        {
            // Linear scan that stops at the first operation whose object has the given ID.
            return _operations.FirstOrDefault(o => o.Object.ID == id) != null;
        }
    }
}
