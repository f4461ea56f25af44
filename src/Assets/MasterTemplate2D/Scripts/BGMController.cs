/*
 * Plays one background track at a time. Play first stops whatever Universe.currentBGM holds, with
 * a fade when that set allows one. It then creates a new GameObject with its own AudioSource,
 * stores the source back into the data set and makes that set current. Stop later uses that stored
 * source to fade the track out or destroy it.
 */
using System;
using UnityEngine;

namespace SyvoNo.Triglav
{
  // BGMの再生と停止( 再生中のBGMは Universe.currentBGM )
  public class BGMController : MonoBehaviour
  {
    [Serializable]
    public class BGMController_DataSet
    {
      public AudioClip audioClip;
      public bool loop;
      public float fadeoutTime;

      [HideInInspector]
      public AudioSource source;
    }

    // 再生中のBGMをフェードアウトさせて切り替える
    public static void Play(BGMController_DataSet data)
    {
      if (Universe.currentBGM != null)
      {
        Stop(Universe.currentBGM, true);
      }

      var go = new GameObject("BGM " + data.audioClip.name);
      var source = go.AddComponent<AudioSource>();
      source.clip = data.audioClip;
      source.loop = data.loop;
      source.priority = Universe.BGMPriority;
      source.Play();

      data.source = source;
      Universe.currentBGM = data;
    }

    public static void Stop(BGMController_DataSet data, bool isFade)
    {
      if (data.source && !AudioFader.fadeoutCheck(data.source.transform))
      {
        if (isFade && data.fadeoutTime > 0.0f)
        {
          AudioFader.fadeout(data.source, data.fadeoutTime);
        }
        else
        {
          data.source.Stop();
          Destroy(data.source.gameObject);
        }
      }

      // Clears the global only while it still points at this set.
      if (Universe.currentBGM == data)
      {
        Universe.currentBGM = null;
      }
    }
  }
}
