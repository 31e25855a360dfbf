/*
 * Extension methods that turn an archive reader state into three things: localized display text, a
 * play direction, and a playing flag. ToPlayState and IsPlaying both single out PlayingForward and
 * PlayingBackward, so every other state counts as stopped and not playing.
 */
using System;
using Mivolor.VMS.JalraVik.Properties;

namespace Mivolor.VMS.JalraVik.Archive
{
    public static class ArchiveReaderStateExtension
    {
        public static string ToUserString(this ArchiveReaderStateType state)
        {
            // Each listed state maps to its own resource string.
            switch (state)
            {
                case ArchiveReaderStateType.NothingToPlay:
                    return Resources.ArchiveReaderStateType_NothingToPlay;
                case ArchiveReaderStateType.Initializing:
                    return Resources.ArchiveReaderStateType_Initializing;
                case ArchiveReaderStateType.Loading:
                    return Resources.ArchiveReaderStateType_Loading;
                case ArchiveReaderStateType.NothingToShow:
                    return Resources.ArchiveReaderStateType_NothingToShow;
                case ArchiveReaderStateType.PlayingForward:
                    return Resources.ArchiveReaderStateType_PlayingForward;
                case ArchiveReaderStateType.PlayingBackward:
                    return Resources.ArchiveReaderStateType_PlayingBackward;
                case ArchiveReaderStateType.Error:
                    return Resources.ArchiveReaderStateType_Error;
                case ArchiveReaderStateType.Paused:
                    return Resources.ArchiveReaderStateType_Paused;
                default:
                    // Any value not listed here, such as a value added to the enum later, shows as
                    // an empty string rather than failing.
                    return String.Empty;
            }
        }

        public static ArchivePlayState ToPlayState(this ArchiveReaderStateType state)
        {
            if (state == ArchiveReaderStateType.PlayingForward)
                return ArchivePlayState.Forward;

            if (state == ArchiveReaderStateType.PlayingBackward)
                return ArchivePlayState.Backward;

            // Paused, Error, Loading and every other non-playing state fall through to Stopped.
            return ArchivePlayState.Stopped;
        }

        public static bool IsPlaying(this ArchiveReaderStateType state)
        {
            // Asks In whether state is PlayingForward or PlayingBackward.
            return state.In(ArchiveReaderStateType.PlayingForward, ArchiveReaderStateType.PlayingBackward);
        }
    }
}
