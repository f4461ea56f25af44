/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
    public class GameServiceManager
    {
        public GameServiceManager()
        {
        }
    } /* class */
} /* namespace */
