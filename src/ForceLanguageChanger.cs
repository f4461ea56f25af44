/*
 * Declares a Unity component class with an empty body.
 */
using UnityEngine;


namespace SyvoNo.Triglav{
	public class ForceLanguageChanger : MonoBehaviour {
		
	}
	
}
