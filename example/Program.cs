// The start: plays Unity's part for Triglav. Builds the scenes in code, then taps through
// Title -> Load -> NewGame (or a saved character's slot) -> System -> the character's floor, plays a little there,
// and prints what the game logged and the character's saved state.
//   dotnet run --project example -- new <name> <Sword|Axe|Dagger>
//   dotnet run --project example -- continue <name>
// PlayerPrefs live in $TRIGLAV_PREFS_DIR (default ./PlayerPrefs).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav.Example
{
	public static class Program
	{
		/// <summary>
		/// Returns 2 on bad arguments, 1 when no character could be made, found or named, and 0
		/// otherwise. Every other step drives the scenes frame by frame in a fixed order, and each
		/// Driver wait throws TimeoutException once its limit passes.
		/// </summary>
		public static int Main(string[] args)
		{
			Universe.PlayerClass playerClass = Universe.PlayerClass.Sword;
			// The Sword preset keeps playerClass assigned when the && chain stops before TryParse
			// runs. TryParse ignores case, so "axe" picks Axe, and a class it cannot parse leaves
			// isNew false.
			bool isNew = args.Length == 3 && args[0] == "new" && Enum.TryParse(args[2], true, out playerClass);
			bool isContinue = args.Length == 2 && args[0] == "continue";
			if (!isNew && !isContinue)
			{
				Console.Error.WriteLine("usage: new <name> <Sword|Axe|Dagger>  |  continue <name>");
				return 2;
			}
			string name = args[1];

			// Reset comes before Register, and echoing logs interleaves the game's own log lines
			// with the "[example]" lines.
			StandIn.Reset();
			StandIn.echoLogs = true;
			TriglavScenes.Register();

			// Title: wait for the cover to fade out, then tap Start.
			StandIn.LoadScene(TriglavScenes.Title);
			Driver.RunUntil(() => TitleSceneController.instance.cover.alpha <= 0f, "the title");
			Say("Title: tap Start");
			Driver.TapButton("StartButton");

			// Load: the saved characters' slots.
			Driver.WaitForScene(TriglavScenes.Load);
			Driver.RunUntil(() => LoadSceneController.instance != null && LoadSceneController.instance.initialized, "the Load scene");
			// FindAll also returns inactive objects, so only slots active in the hierarchy are
			// kept as shown slots.
			var slots = Driver.FindAll<UICharacterSummuryButton>().Where(b => b.gameObject.activeInHierarchy).ToList();
			var empties = Driver.FindAll<UILoadNewCharacterButton>().Where(b => b.gameObject.activeInHierarchy).ToList();
			Say("Load: " + Universe.getCharacterSlotCount() + " slot(s), " + empties.Count + " free");
			foreach (var s in slots)
				Say("  " + s.nameText.text + "  " + s.characterSummary.playerClass + "  " + s.floorText.text + "  " + s.playeTimeText.text + (s.characterSummary.isRIP ? "  RIP" : ""));

			CharacterSummary chosen;
			if (isNew)
			{
				// When there are several free slots, the first one found is tapped.
				if (empties.Count > 0)
				{
					Say("Load: tap the free slot");
					Driver.Tap(empties[0]);
				}
				else
				{
					// No free slot to tap: another slot comes only with the slot purchase (the store declines it).
					Say("Load: no free slot; a new character needs the character slot purchase. No character was made.");
					return 1;
				}

				// NewGame: choose the class, enter the name, OK.
				Driver.WaitForScene(TriglavScenes.NewGame);
				var ng = NewGameSceneController.instance;
				Driver.RunUntil(() => ng.initialized, "the NewGame scene");
				Say("NewGame: choose " + playerClass);
				Driver.TapButton(playerClass + "ClassSelector");
				StandIn.RunSeconds(1f);
				Say("NewGame: name " + name + ", tap OK");
				Driver.Type(ng.nameInputPanel.GetComponentInChildren<InputField>(), name);
				Driver.Tap(ng.okButton);
				// Two frames let the OK handler run. A refusal shows as an error CanvasGroup with
				// alpha above 0. A used name exits with 0; an empty or invalid name exits with 1.
				StandIn.Run(2);
				if (ng.errorMessage_used.alpha > 0f)
				{
					Say("NewGame: the name \"" + name + "\" is already used (error message shown); no character was made.");
					return 0;
				}
				if (ng.errorMessage_empty.alpha > 0f || ng.errorMessage_invalid.alpha > 0f)
				{
					Say("NewGame: the name \"" + name + "\" was refused.");
					return 1;
				}
				// The new character's summary is read back from the save by name, so PrintSave
				// gets its id.
				chosen = Gatekeeper.loadCharacterSummary(name);
				Say("NewGame: " + name + " the " + playerClass + " master was made");
			}
			else
			{
				// The name must match exactly, and the first matching slot wins.
				var slot = slots.FirstOrDefault(s => s.characterSummary.name == name);
				if (slot == null)
				{
					Say("Load: no saved character named \"" + name + "\" is found.");
					return 1;
				}
				chosen = slot.characterSummary;
				Say("Load: tap " + name + "'s slot");
				Driver.Tap(slot);
				// Tapping a dead character's slot leads to the delete / resurrect dialog rather
				// than the field. The run therefore stops there after two frames and prints the
				// save.
				if (chosen.isRIP)
				{
					StandIn.Run(2);
					var dialog = UICharacterDeleteResurrectController.instance;
					Say("Load: " + name + " is dead (RIP); the delete / resurrect dialog is " + (dialog.isOpen ? "open" : "closed") + ".");
					PrintSave(chosen.id);
					return 0;
				}
			}

			// System: the character's floor, with the player at its entry.
			Driver.WaitForScene(TriglavScenes.System);
			Driver.WaitForField();
			var player = PlayerController.instance;
			Say("Field: " + player.stats.dispName + " on " + FloorController.currentFloorName + " at entry " + FloorController.currentEntryIndex
				+ " " + Pos(player) + ", vitality " + player.stats.vitality.getCharge().ToString("0.##"));

			Play(player);
			PrintSave(chosen.id);
			return 0;
		}

		// A few seconds on the floor: walk, fight floor01's enemy, then take the floor's jump (which saves).
		static void Play(PlayerController player)
		{
			// These targets are stage positions, not offsets from the player.
			Walk(player, new Vector2(80f, 40f));
			Walk(player, new Vector2(-40f, 80f));
			if (FloorController.currentFloorName == "floor01")
			{
				var enemy = Driver.FindAll<EnemyController>().FirstOrDefault();
				if (enemy != null)
				{
					Say("Field: tap the " + enemy.stats.dispName + " at " + Pos(enemy));
					Driver.TapStage(enemy.transform.position);
					// The wait allows up to 12 s of frames, about 720 at 1/60 s. The enemy == null
					// check covers an enemy object that has been destroyed.
					StandIn.RunUntil(() => enemy == null || enemy.stats.isDead || player.stats.isDead, (int)(12f / StandIn.frameTime));
					Say("Field: after the fight: " + (enemy == null || enemy.stats.isDead ? "the enemy is down" : "the enemy stands, vitality " + enemy.stats.vitality.getCharge().ToString("0.##"))
						+ "; player vitality " + player.stats.vitality.getCharge().ToString("0.##") + ", experience " + player.stats.experience.read() + ", kills " + player.stats.kill.read());
				}
			}
			if (player.stats.isDead)
			{
				Say("Field: the player died.");
				StandIn.RunSeconds(1f);
				return;
			}
			// Only the first FloorJump found is walked into.
			var jump = Driver.FindAll<FloorJump>().FirstOrDefault();
			if (jump == null) return;
			string from = FloorController.currentFloorName;
			Say("Field: walk into the jump to " + jump.floorName);
			Walk(player, jump.transform.position);
			// The wait's result is ignored. If no jump happens within 5 s, the line below prints
			// the same floor again.
			StandIn.RunUntil(() => FloorController.currentFloorName != from && !FloorController.isLoading, (int)(5f / StandIn.frameTime));
			StandIn.RunSeconds(0.5f);
			Say("Field: now on " + FloorController.currentFloorName + " at entry " + FloorController.currentEntryIndex + " " + Pos(player));
		}

		// Taps toward the point, a screenful at most at a time (the camera follows the player).
		static void Walk(PlayerController player, Vector2 to)
		{
			Say("Field: walk to " + to);
			string floor = FloorController.currentFloorName;
			// The loop makes at most 8 taps. It stops on death, a floor change or a load, so it
			// never taps on the next floor.
			for (int i = 0; i < 8 && !player.stats.isDead && FloorController.currentFloorName == floor && !FloorController.isLoading; i++)
			{
				Vector2 from = player.transform.position;
				var way = to - from;
				// A player within 8 pixels of the target counts as arrived.
				if (way.magnitude < 8f) break;
				// Each tap goes at most 250 pixels out. For example, a way of (600, 0) becomes a
				// tap at from + (250, 0).
				Driver.TapStage(from + Vector2.ClampMagnitude(way, 250f));
				// The frame budget is (distance / speed + 0.3) / frameTime. With 250 pixels and
				// speed 4, that is 62.8 / frameTime. The wait ends early only if a floor load
				// starts.
				StandIn.RunUntil(() => FloorController.isLoading, (int)((Mathf.Min(way.magnitude, 250f) / player.stats.speed.mathTotal() + 0.3f) / StandIn.frameTime));
			}
			Say("Field: player at " + Pos(player));
		}

		static void PrintSave(string id)
		{
			// A null result means nothing is saved under this id.
			var data = Gatekeeper.loadCharacterData(id);
			if (data == null)
			{
				Say("Saved: nothing saved under " + id);
				return;
			}
			// Days are folded into the hours, so 1 day 2 h 3 min 4 s prints as 26:03:04.
			var t = TimeSpan.FromSeconds(data.playTime);
			Say("Saved: " + data.name + ", " + data.playerClass + " master, " + CommonHelper.makeFloorName(data.lastFloorName) + " (" + data.lastFloorName
				+ ", entry " + data.enterIndex + "), play time " + string.Format("{0:00}:{1:D2}:{2:D2}", t.Days * 24 + t.Hours, t.Minutes, t.Seconds)
				+ ", experience " + data.experience + ", gold " + data.gold + ", kills " + data.kill + (data.isRIP ? ", RIP" : ""));
			// Empty item slots are skipped. The equip and lock flags are read at the same index as
			// the item.
			for (int i = 0; i < data.items.Length; i++)
				if (!string.IsNullOrEmpty(data.items[i]))
					Say("  item " + i + ": " + data.items[i] + (data.equips[i] ? " (equipped)" : "") + (data.locks[i] ? " (locked)" : ""));
		}

		static string Pos(Component c)
		{
			var p = c.transform.position;
			// Coordinates are rounded to whole pixels.
			return "(" + p.x.ToString("0") + ", " + p.y.ToString("0") + ")";
		}

		static void Say(string line)
		{
			Console.WriteLine("[example] " + line);
		}
	}
}
