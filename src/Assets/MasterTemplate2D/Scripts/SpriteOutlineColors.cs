/*
 * Scene component holding the list of gradients and durations that OutlineColorChanger reads by
 * index. It is exposed through a static instance set in Awake, so the last one to awake wins.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace SyvoNo.Triglav
{
  [Serializable]
  public class SpriteOutlineColorDataSet
  {
    public Gradient gradient;
    /// <summary>
    /// Seconds for one pass through the gradient.
    /// </summary>
    public float duration = 1.0f;
  }
  
  [Serializable]
  public class SpriteOutlineColors: MonoBehaviour
  {
    private static SpriteOutlineColors _instance;
    [ListDrawerSettings(ShowIndexLabels = true)]
    public SpriteOutlineColorDataSet[] colors;

    public static SpriteOutlineColors instance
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
  }
}
