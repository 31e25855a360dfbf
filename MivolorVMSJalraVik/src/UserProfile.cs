/*
 * Holds user display and archive-view settings in one serializable key-value table, with each
 * setting exposed as a typed property. Getters go through GetValue, which returns the stored value
 * only when it has the expected type and otherwise stores and returns the property's default, so
 * missing or mistyped entries are replaced on first read. Setters go through SetValue, which
 * stores the value and raises PropertyChanged with the key name. Clone copies the table, and
 * CheckProperties strips values whose type cannot be serialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;

namespace Mivolor.VMS.JalraVik
{
	[Obfuscation(Exclude = true)]
	[Serializable()]
	public class UserProfile : ICloneable, INotifyPropertyChanged
	{
		/// <summary>
		/// Keys are the property names passed to GetValue and SetValue; values are stored boxed, so
		/// a value's runtime type decides whether a getter accepts it.
		/// </summary>
		private Hashtable _properties = new Hashtable();

		/// <summary>
		/// The event is not serialized, so subscribers are neither saved with the profile nor
		/// restored with it.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
		    if (this.PropertyChanged != null)
		        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

        public bool ShowCellHeaders
        {
            get { return GetValue("ShowCellHeaders", true); }
            set { SetValue("ShowCellHeaders", value); }
        }

        public ImageStretchType ImageStretchType
        {
            get { return GetValue("ImageStretchType", ImageStretchType.FitInCell); }
            set { SetValue("ImageStretchType", value); }
        }

        public bool ShowZoomButtons
        {
            get { return GetValue("ShowZoomButtons", false); }
            set { SetValue("ShowZoomButtons", value); }
        }

        public bool PreferQualityNotSpeed
        {
            get { return GetValue("PreferQualityNotSpeed", true); }
            set { SetValue("PreferQualityNotSpeed", value); }
        }

		public bool AllowDXVA
		{
			get { return GetValue("AllowDXVA", true); }
			set { SetValue("AllowDXVA", value); }
		}

        public bool CellHeaderOverlay
        {
            get { return GetValue("CellHeaderOverlay", false); }
            set { SetValue("CellHeaderOverlay", value); }
        }

        public int CellHeaderFontSize
        {
            get { return GetValue("CellHeaderFontSize", 8); }
            set { SetValue("CellHeaderFontSize", value); }
        }

        public ArchiveHeaderStyle ArchiveHeaderStyle
        {
            get { return GetValue<ArchiveHeaderStyle>("ArchiveHeaderStyle", ArchiveHeaderStyle.All); }
            set { SetValue("ArchiveHeaderStyle", value); }
        }

        public bool ArchiveDoNotSkipFrames
        {
            get { return GetValue("ArchiveDoNotSkipFrames", false); }
            set { SetValue("ArchiveDoNotSkipFrames", value); }
        }

	    public bool ExpandCamerasTree
        {
            get { return GetValue("ExpandCamerasTree", false); }
            set { SetValue("ExpandCamerasTree", value); }
        }

        public bool ArchiveShowLeftPanel
        {
            get { return GetValue("ArchiveShowLeftPanel", true); }
            set { SetValue("ArchiveShowLeftPanel", value); }
        }

        public int ArchiveLeftPanelWidth
        {
            get { return GetValue("ArchiveLeftPanelWidth", 186); }
            set { SetValue("ArchiveLeftPanelWidth", value); }
        }

        public bool ArchiveShowSequenceDiagram
        {
            get { return GetValue("ArchiveShowSequenceDiagram", true); }
            set { SetValue("ArchiveShowSequenceDiagram", value); }
        }

	    public bool ArchiveSequencesMinimized
        {
            get { return GetValue("ArchiveSequencesMinimized", false); }
            set { SetValue("ArchiveSequencesMinimized", value); }
        }

        public bool ArchiveCamerasMinimized
        {
            get { return GetValue("ArchiveCamerasMinimized", false); }
            set { SetValue("ArchiveCamerasMinimized", value); }
        }

        public int ArchiveSequenceDiagramScaleInMinutes
        {
            // The default is one day: 24*60 = 1440 minutes.
            get { return GetValue("ArchiveSequenceDiagramScaleInMinutes", 24*60); }
            set { SetValue("ArchiveSequenceDiagramScaleInMinutes", value); }
        }

		public UserProfile()
		{
		}

		/// <summary>
		/// Hashtable.Clone is shallow: the copy gets its own table but shares the stored value
		/// objects, and event subscribers are not carried over.
		/// </summary>
		protected UserProfile(UserProfile profile)
		{
			if (profile._properties != null)
			{
				_properties = (Hashtable) profile._properties.Clone();
			}
		}

		public object Clone()
		{
			return new UserProfile(this);
		}

		public void CheckProperties()
		{
			var keysToRemove = new List<object>();
			// Keys are collected first and removed afterwards, since a Hashtable cannot be changed
			// while its keys are enumerated; null values are kept.
			foreach (var key in _properties.Keys)
			{
				if (_properties[key] != null && !_properties[key].GetType().IsSerializable)
				{
					keysToRemove.Add(key);
				}
			}
			foreach (var key in keysToRemove)
			{
				if (_properties.ContainsKey(key))
				{
					_properties.Remove(key);
				}
			}
		}

		private T GetValue<T>(string key, T defaultValue)
		{
		    // A missing key reads as null, which fails the type test, as does a value of another
		    // type: with nothing stored, CellHeaderFontSize stores and returns 8, and a stored
		    // long 8 would likewise be replaced by int 8. This write raises no PropertyChanged.
		    if (!(_properties[key] is T))
				_properties[key] = defaultValue;

			return (T) _properties[key];
		}

		private void SetValue(string key, object value)
		{
			_properties[key] = value;
			// The event fires on every set, even when the new value equals the old one.
			OnPropertyChanged(key);
		}

		private string PrepareWindowIndex(int windowIndex)
		{
			// Indexes of 1 and up become their decimal text; zero and negatives give an empty
			// string.
			if (windowIndex >= 1)
				return windowIndex.ToString();

			return string.Empty;
		}
	}
}
