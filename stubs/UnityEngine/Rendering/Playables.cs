// Stand-in for Unity: UnityEngine.Playables (Timeline playback); no timeline assets ship.
namespace UnityEngine.Playables
{
    /// <summary>Plays a timeline asset; there is none to play here.</summary>
    public class PlayableDirector : Behaviour
    {
    }
}
