/*
 * Checks every physics step and destroys its GameObject once the attached ParticleSystem and its
 * children are no longer alive.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
  public class ParticleSystemAutoDestroy : MonoBehaviour
  {
    private void Start()
    {

    }

    private void FixedUpdate()
    {
      checkParticleSystem();
    }

    private void checkParticleSystem()
    {
      var ps = GetComponent<ParticleSystem>();


      if (!ps.IsAlive(true))
      {
        Destroy(gameObject);
      }
    }
  }
}
