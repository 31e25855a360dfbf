/*
 * Declares the playback states and the two sequence directions, with an extension that maps either
 * direction to its opposite.
 */
namespace Mivolor.VMS
{
	public enum PlayState { Pause, Forward, Backward };
	public enum SequenceDirection { Forward, Backward };

	public static class SequenceDirectionExtension
	{
		/// <summary>
		/// The opposite direction.
		/// </summary>
		public static SequenceDirection Invert(this SequenceDirection direction)
		{
			return direction == SequenceDirection.Forward ? SequenceDirection.Backward : SequenceDirection.Forward;
		}
	}
}
