/*
 * Registers a component with CameraVibrationController, waiting frame by frame until that
 * controller exists, and unregisters it on disable. VibrationForce either registers as soon as it
 * is enabled or, with isCheckMove, only while it moves. A repeating check registers it when x or y
 * changes and unregisters it after a check with no movement.
 */
using System.Collections;
using UnityEngine;

namespace SyvoNo.Triglav
{
  public class VibrationForceBase : MonoBehaviour
  {
    /// <summary>
    /// isAdded means the component is registered with the controller; isAddLoop means a
    /// registration coroutine is still waiting.
    /// </summary>
    protected bool isAdded = false;
    protected bool isAddLoop = false;
    public float powerMax = 10.0f;
    public int vibrato = 100;
    public float radius = 450;

    protected void startAddVibrationForceList()
    {
      isAddLoop = true;
      StartCoroutine(doAddVibrationForceList());
    }

    protected IEnumerator doAddVibrationForceList()
    {
      while (CameraVibrationController.instance == null)
      {
        yield return null;
        // Checked after each wait, so clearing isAddLoop in removeVibrationForceList ends the
        // coroutine without registering.
        if (!isAddLoop)
        {
          yield break;
        }
      }

      CameraVibrationController.instance.addVibratior(this);
      isAdded = true;
      isAddLoop = false;
    }

    protected void removeVibrationForceList()
    {
      // While still waiting, only the wait is cancelled, because nothing has been registered yet.
      if (isAddLoop)
      {
        isAddLoop = false;
      }
      else if (CameraVibrationController.instance != null)
      {
        CameraVibrationController.instance.removeVibratior(this);
        isAdded = false;
      }
    }
  }
  
  public class VibrationForce : VibrationForceBase
  {
    private Vector2 oldPosition;
    public bool isCheckMove;

    private void OnEnable()
    {
      if (!isCheckMove)
      {
        startAddVibrationForceList();
      }
      else
      {
        // Polls at the physics step interval, starting immediately.
        InvokeRepeating("doCheck", 0, Time.fixedDeltaTime);
      }
    }

    private void Awake()
    {
      oldPosition = transform.position;
    }
    
    void Start ()
    {
	
    }

    private void OnDisable()
    {
      removeVibrationForceList();

      if (IsInvoking("doCheck"))
      {
        // CancelInvoke without arguments stops every pending invoke on this component.
        CancelInvoke();
      }
    }

    private void doCheck()
    {
      // Not registered: start registering when the transform is flagged as changed and its x or y
      // differs from the last check.
      if (!isAdded)
      {
        if (transform.hasChanged)
        {
          if (transform.position.x != oldPosition.x || transform.position.y != oldPosition.y)
          {
            startAddVibrationForceList();
          }
        }
      }
      else
      {
        // Registered: unregister when x and y are exactly the same as at the last check.
        if (transform.position.x == oldPosition.x)
        {
          if (transform.position.y == oldPosition.y)
          {
            removeVibrationForceList();
          }
        }
      }
      // Updated on every call, so movement is always measured between consecutive checks.
      oldPosition = transform.position;
    }
  }
}
