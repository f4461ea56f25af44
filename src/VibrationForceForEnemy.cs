/*
 * Enemy subclass of VibrationForceBase that adds itself to the base's vibration force list or
 * removes itself on request, and always removes itself when disabled.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// 敵用の振動フォースコントローラ
    /// </summary>
    public class VibrationForceForEnemy : VibrationForceBase
    {
        private void OnDisable()
        {
            this.removeVibrationForceList();
        }

        /// <summary>
        /// Repeating a call with the same value does nothing, because isAdded is checked before
        /// adding or removing.
        /// </summary>
        public void setEnableVibrationForce(bool isEnable)
        {
            if( isEnable )
            {
                if( !this.isAdded )
                {
                    this.startAddVibrationForceList();
                }
            }
            else
            {
                if( this.isAdded )
                {
                    this.removeVibrationForceList();
                }
            }
        }

    } /* class */
} /* namespace */
