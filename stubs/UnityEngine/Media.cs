// Stand-in for the Unity engine's materials, audio and video: only the members that the project
// calls. Nothing is drawn or heard; the players keep their state.
namespace UnityEngine
{
  public class Material : Object
  {
    public Color color { get; set; } = Color.white;
  }

  public class Renderer : Component
  {
    public Material[] materials { get; set; } = new Material[0];
  }

  public enum AudioDataLoadState
  {
    Unloaded,
    Loading,
    Loaded,
    Failed
  }

  public class AudioClip : Object
  {
    public AudioDataLoadState loadState { get; set; } = AudioDataLoadState.Loaded;
  }

  public class AudioSource : Component
  {
    public AudioClip clip { get; set; }
    public bool isPlaying { get; private set; }
    /// <summary>
    /// The playback position in seconds.
    /// </summary>
    public float time { get; set; }

    public void Play() => isPlaying = clip != null;

    public void Stop()
    {
      isPlaying = false;
      time = 0;
    }
  }
}

namespace UnityEngine.Video
{
  public class VideoClip : Object
  {
  }

  public class VideoPlayer : Component
  {
    public VideoClip clip { get; set; }
    public string url { get; set; }
    public bool isPlaying { get; private set; }
    /// <summary>
    /// The playback position in seconds.
    /// </summary>
    public double time { get; set; }

    public void Play() => isPlaying = clip != null || !string.IsNullOrEmpty(url);

    public void Stop()
    {
      isPlaying = false;
      time = 0;
    }
  }
}
