/*
 * Action applied to audio groups by IAudioManager.PauseOrPlay: none, pause, resume or stop.
 */
namespace AudioGame.Audio
{
    public enum PauseGroupsAction
    {
        NONE, PAUSE, RESUME, STOP
    }
}
