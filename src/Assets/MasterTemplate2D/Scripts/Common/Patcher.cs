/*
 * Holds a list of flag patches set on the component and exposes the last Patcher to run Awake
 * through a static instance. doPatch forwards that list to Gatekeeper.allCharacterFlagsPatch and
 * reads _instance without a null check, so a Patcher must have awakened first.
 */
using System;
using UnityEngine;

namespace SyvoNo.Triglav
{
  [Serializable]
  public class PatchDataSet
  {
    /// <summary>
    /// Compared with the recorded ids so that an id already recorded is skipped.
    /// </summary>
    public string patchID;
    /// <summary>
    /// Only characters whose last update version compares lower than this receive the flags.
    /// </summary>
    public string version;
    public FlagController_FlagDataSet[] list;
  }
  public class Patcher : MonoBehaviour
  {
    private static Patcher _instance;
    public PatchDataSet[] patchList;

    public static Patcher instance
    {
      get
      {
        return _instance;
      }
    }

    // Use this for initialization
    void Awake ()
    {
      _instance = this;
    }

    public static void doPatch()
    {
      // A null or empty list does nothing.
      if (_instance.patchList != null && _instance.patchList.Length > 0)
      {
        Gatekeeper.allCharacterFlagsPatch(_instance.patchList);
      }
    }
  }
}
