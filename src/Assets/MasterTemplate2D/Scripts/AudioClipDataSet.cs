/*
 * Holds one sound-effect clip with the min-max ranges for its volume and pitch, both 1 by default.
 */
using System;
using UnityEngine;

namespace SyvoNo.Triglav
{
  // 効果音とその音量・ピッチのランダム幅
  [Serializable]
  public class AudioClipDataSet
  {
    public AudioClip clip;
    public MinMaxFloat randomVolume = new MinMaxFloat(1.0f, 1.0f);
    public MinMaxFloat randomPitch = new MinMaxFloat(1.0f, 1.0f);
  }
}
