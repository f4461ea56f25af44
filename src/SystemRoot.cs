/*
 * Awake publishes this instance and resets state. The Start coroutine then initializes Universe,
 * resets FloorController and waits for the saved class, floor and enter index to load, so state
 * becomes Complete only after that load ends.
 */
using System.Collections;
using UnityEngine;

namespace SyvoNo.Triglav
{
	// Systemシーンのルート。キャラクターを保存されたフロアに読み込む
	public class SystemRoot : MonoBehaviour
	{
		public enum State
		{
			NotStarted,
			Loading,
			Complete
		}

		public static State state = State.NotStarted;

		private static SystemRoot _instance;
		public static SystemRoot instance
		{
			get { return(_instance); }
		}

		private void Awake()
		{
			_instance = this;
			state = State.NotStarted;
		}

		private IEnumerator Start()
		{
			state = State.Loading;
			Universe.initGenuine();
			FloorController.reset();
			var saveData = Universe.currentCharacterSaveData;
			yield return StartCoroutine(FloorController.instance.loadFloor(saveData.playerClass, saveData.lastFloorName, saveData.enterIndex));
			state = State.Complete;
		}
	}
}
