/*
 * Mission progress states: not finished, finished but not taken, finished and taken.
 */
namespace Ixvirex.Tank.UI.V3
{
    public enum DailyActMissionFlag
    {
        NotFinished = 0,
        FinishedNotTaken,
        FinishedAndTaken
    }
}
