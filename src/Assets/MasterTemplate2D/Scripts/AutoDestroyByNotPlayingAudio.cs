/*
 * Destroys its GameObject once the attached AudioSource has been seen playing and has then
 * stopped. A source that never starts playing keeps the object alive.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
  public class AutoDestroyByNotPlayingAudio : MonoBehaviour
  {
    private bool played;

    private void FixedUpdate()
    {
      var audioSource = GetComponent<AudioSource>();

      if (audioSource != null)
      {
        if (played && !audioSource.isPlaying)
        {
          Destroy(gameObject);
        }
        else if (audioSource.isPlaying)
        {
          played = true;
        }
      }
    }
  }
}
