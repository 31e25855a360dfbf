namespace Mivolor.VMS.Web
{
	/// <summary>
	/// Playback state of an archive view.
	/// </summary>
	public enum PlayState { Pause, Forward, Backward };
	/// <summary>
	/// Direction of stepping through a sequence.
	/// </summary>
	public enum SequenceDirection { Forward, Backward };
}
