/*
 * Plays UI sounds looked up by clip name. doPlay is an instance method reached through the static
 * instance. It runs the playback coroutine on this object, so playback stops if the object is
 * deactivated or destroyed.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
  // 名前( AudioClip 名 )で引けるUI効果音ライブラリ
  public class UIAudioLibrary : MonoBehaviour
  {
    private static UIAudioLibrary _instance;
    public AudioClip[] clips;

    public static UIAudioLibrary instance
    {
      get
      {
        return _instance;
      }
    }

    private void Awake()
    {
      _instance = this;
    }

    public void doPlay(string clipName)
    {
      if (clips != null)
      {
        foreach (var clip in clips)
        {
          if (clip != null && clip.name == clipName)
          {
            StartCoroutine(CommonHelper.audioUIPlayOneShot(clip, transform));
            break;
          }
        }
      }
    }
  }
}
