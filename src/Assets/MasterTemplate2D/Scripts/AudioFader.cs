/*
 * Fades an AudioSource to silence, then stops it and destroys its whole GameObject. fadeout
 * attaches a fader that records the starting volume. Each Update subtracts a fixed share of that
 * volume, so a source at 1.0 with duration 2 loses 0.5 per second. fadeoutCheck reports whether a
 * fader is attached.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
  // 同じオブジェクトの AudioSource をフェードアウトさせて、終わったら停止してオブジェクトごと破棄する
  public class AudioFader : MonoBehaviour
  {
    private AudioSource source;
    private float duration;
    private float startVolume;

    public static void fadeout(AudioSource source, float duration)
    {
      var fader = source.gameObject.AddComponent<AudioFader>();
      fader.source = source;
      fader.duration = duration;
      fader.startVolume = source.volume;
    }

    // フェードアウト中かどうか
    public static bool fadeoutCheck(Transform target)
    {
      return target != null && target.GetComponent<AudioFader>() != null;
    }

    private void Update()
    {
      source.volume -= startVolume * Time.deltaTime / duration;
      if (source.volume <= 0.0f)
      {
        source.Stop();
        Destroy(gameObject);
      }
    }
  }
}
