/*
 * Plays sound effects looked up by clip name. The last instance to wake becomes the static one
 * that doPlay searches. Only the first matching entry plays, through a global coroutine. An
 * unknown name, or no instance, does nothing.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
  // 名前( AudioClip 名 )で引ける効果音ライブラリ
  public class SEAudioLibrary : MonoBehaviour
  {
    private static SEAudioLibrary _instance;
    public AudioClipDataSet[] clips;

    private void Awake()
    {
      _instance = this;
    }

    public static void doPlay(string clipName, Transform owner)
    {
      if (_instance != null && _instance.clips != null)
      {
        foreach (var clipData in _instance.clips)
        {
          if (clipData.clip != null && clipData.clip.name == clipName)
          {
            Universe.GlobalStartCoroutine(CommonHelper.audioSEPlayOneShot(clipData, owner));
            break;
          }
        }
      }
    }
  }
}
