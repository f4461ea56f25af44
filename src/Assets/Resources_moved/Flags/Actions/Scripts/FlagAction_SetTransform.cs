/*
 * When doSetTransformAction fires, the code overwrites the position, rotation and scale of the
 * listed Transforms. Each entry picks which of the three to apply through its set flags. Position
 * and rotation are written as local or world values depending on their Space setting, while scale
 * is written as localScale.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
  public class FlagAction_SetTransform : MonoBehaviour {
    [System.Serializable]
    public struct FlagAction_SetTransform_DataSet {
      public Transform target;
      public bool setPosition;
      public Vector3 position;
      public Space positionRelativeTo;
      public bool setRotation;
      public Vector3 rotationEulerAngles;
      public Space rotationRelativeTo;
      public bool setScale;
      public Vector3 localScale;
    };

    public FlagAction_SetTransform_DataSet[] targets;

    protected void actionProc () {
      if (targets != null && targets.Length > 0) {
        foreach (var item in targets) {
          if (item.target != null) {
            if (item.setPosition) {
              // With Space.Self the vector is relative to the parent; otherwise it is a world
              // position. For example, (0,1,0) under a parent at (5,0,0) ends at world (5,1,0)
              // with Self and at (0,1,0) with World.
              if (item.positionRelativeTo == Space.Self) {
                item.target.localPosition = item.position;
              } else {
                item.target.position = item.position;
              }
            }
            if (item.setRotation) {
              // The same Self/World choice applies to the Euler angles: local angles are relative
              // to the parent's rotation.
              if (item.rotationRelativeTo == Space.Self) {
                item.target.localEulerAngles = item.rotationEulerAngles;
              } else {
                item.target.eulerAngles = item.rotationEulerAngles;
              }
            }
            if (item.setScale) {
              // Scale has no Space option because a Transform only allows localScale to be
              // written.
              item.target.localScale = item.localScale;
            }
          }
        }
      }
    }


    public void doSetTransformAction (FlagControllerActionType actionsType) {
      actionProc ();
    }
  }
}
