using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivolor.VMS.Data
{
    /// <summary>
    /// What a right grants on an object (a camera, a camera group, or everything for Guid.Empty).
    /// </summary>
    public class AccessRight
    {
        public Guid ObjectID { get; set; }

        public AccessPermissions Permissions { get; set; }

        public SecurityRole Roles { get; set; }
    }

    public class UserGroup : GroupedObject
    {
        public List<AccessRight> Rights { get; set; } = new List<AccessRight>();
    }

    public class User : GroupedObject
    {
        public List<AccessRight> Rights { get; set; } = new List<AccessRight>();

        /// <summary>
        /// The administrator, who may do everything.
        /// </summary>
        public static User CreateRootUser()
        {
            var user = new User { ID = Guid.NewGuid(), Name = "admin" };
            user.Rights.Add(new AccessRight { ObjectID = Guid.Empty, Permissions = AccessPermissions.All, Roles = SecurityRole.All });
            return user;
        }
    }

    /// <summary>
    /// A user's rights together with those of the groups above the user.
    /// </summary>
    public class ActualAccessRights
    {
        private readonly List<AccessRight> _rights;

        private ActualAccessRights(List<AccessRight> rights)
        {
            _rights = rights;
        }

        public static ActualAccessRights Build(List<AccessRight> rights, Guid groupId, List<UserGroup> userGroups, List<Camera> cameras, List<CameraGroup> cameraGroups)
        {
            var all = new List<AccessRight>(rights);
            for (UserGroup group = userGroups.Search(groupId); group != null; group = userGroups.Search(group.GroupID))
            {
                all.AddRange(group.Rights);
            }
            return new ActualAccessRights(all);
        }

        /// <summary>
        /// Whether the permissions are granted on the camera, on a group above it or on everything.
        /// </summary>
        public bool CanAccessCamera(Guid cameraId, AccessPermissions permissions, List<Camera> cameras, List<CameraGroup> cameraGroups)
        {
            var objectIds = new List<Guid> { Guid.Empty, cameraId };
            Camera camera = cameras.Search(cameraId);
            for (CameraGroup group = camera == null ? null : cameraGroups.Search(camera.GroupID); group != null; group = cameraGroups.Search(group.GroupID))
            {
                objectIds.Add(group.ID);
            }

            AccessPermissions granted = _rights.Where(right => objectIds.Contains(right.ObjectID)).Aggregate(AccessPermissions.None, (sum, right) => sum | right.Permissions);
            return (granted & permissions) == permissions;
        }

        public bool GetRole(SecurityRole role)
        {
            return _rights.Any(right => (right.Roles & role) == role);
        }
    }

    /// <summary>
    /// The configuration of a server: its cameras, groups and users.
    /// </summary>
    public class ServerConfiguration
    {
        public List<Camera> Cameras { get; set; } = new List<Camera>();

        public List<CameraGroup> CameraGroups { get; set; } = new List<CameraGroup>();

        public User User { get; set; }

        public List<User> Users { get; set; } = new List<User>();

        public ActualAccessRights UserActualRights { get; set; }

        /// <summary>
        /// The object of that type and ID, or null.
        /// </summary>
        public T SearchByObjectId<T>(Guid id) where T : BaseObject
        {
            return (Cameras.Search(id) as T) ?? (CameraGroups.Search(id) as T) ?? (Users.Search(id) as T);
        }
    }
}
