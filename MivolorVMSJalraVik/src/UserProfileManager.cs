/*
 * Keeps one application-wide user profile: it is loaded from a binary settings file when the class
 * is first used and written back by Save. Changes to the current profile's properties are raised
 * again as the static StateChanged event. SetCurrentProfile moves that subscription from the old
 * profile to the new one. Load accepts only the types the nested binder allows, and returns a
 * fresh profile if anything fails.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel;
using System.IO;

using Mivolor.VMS.Client;
using Mivolor.VMS.Data;
using Mivolor.VMS.View;
using Mivolor.VMS.Install;


namespace Mivolor.VMS.JalraVik
{
    public static class UserProfileManager
    {
        private const string PROFILE_EXTENSION = ".profile";
		private static UserProfile _currentProfile;

        public static UserProfile CurrentProfile { get { return _currentProfile; } }
        public static event EventHandler StateChanged;

        /// <summary>
        /// A static event has no natural sender, so null is passed; the null check covers the case
        /// where nothing has subscribed.
        /// </summary>
        private static void OnStateChanged() {
			if (StateChanged != null) {
				StateChanged(null, EventArgs.Empty);
			}
        }

		/// <summary>
		/// Runs once, before any member is first used, so CurrentProfile is not null afterwards,
		/// because Load returns either the stored profile or a new one.
		/// </summary>
		static UserProfileManager() {
            SetCurrentProfile(Load());
        }

        public static void SetCurrentProfile(UserProfile profile) {
            if (profile == null) {
                throw new ArgumentNullException();
            }

            // Setting the same instance again returns early, so its handler is not attached twice
            // and each change raises StateChanged only once.
            if (object.ReferenceEquals(profile, _currentProfile)) {
                return;
            }

            if (_currentProfile != null) {
                _currentProfile.PropertyChanged -= currentProfile_PropertyChanged;
            }

            _currentProfile = profile;
            _currentProfile.PropertyChanged += currentProfile_PropertyChanged;
        }

        public static void Save() {
            string fileName = ApplicationHelper.GetArchivePlayerAppSettingsFileName();
            string directoryName = Path.GetDirectoryName(fileName);
            Directory.CreateDirectory(directoryName);

            // FileMode.Create truncates an existing settings file, so the whole profile is
            // rewritten on each save.
            using (FileStream fs = new FileStream(fileName, FileMode.Create)) {
                BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(fs, CurrentProfile);
            }
        }

        private static UserProfile Load() {
            try {
                UserProfile profile;

                // When no file exists, OpenOrCreate leaves an empty one; deserializing it throws,
                // and the catch below turns that into a default profile.
                using (FileStream fs = new FileStream(ApplicationHelper.GetArchivePlayerAppSettingsFileName(), FileMode.OpenOrCreate)) {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Binder = new ProfileBinder();
                    profile = (UserProfile)bf.Deserialize(fs);
					profile.CheckProperties();
                }

                return profile;
            }
            catch {
                return new UserProfile();
            }
        }

        private static void currentProfile_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            OnStateChanged();
        }

        /// <summary>
        /// Lets the file name only the types that a profile holds: the profile, its table and the
        /// strings, numbers, flags and enumerations of the settings; any other type fails the load.
        /// </summary>
        private sealed class ProfileBinder : SerializationBinder {
            public override Type BindToType(string assemblyName, string typeName) {
                // Joins the names into an assembly-qualified name for Type.GetType; a name that
                // does not resolve gives null and is rejected.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type != null && (type == typeof(UserProfile) || type == typeof(Hashtable) || type == typeof(string) || type.IsPrimitive || type.IsEnum)) {
                    return type;
                }
                throw new SerializationException(typeName);
            }
        }

    }

}
