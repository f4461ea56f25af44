// The field (issue 6): the System scene with floor01 from the example's builders, the player driven by queued
// touches, enemies, combat, traps and effects; then the hit rules and the branches the jobs rest on.
using System.Linq;
using SyvoNo.Triglav.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = SyvoNo.Triglav.CharacterAnimationController.State;
using Dir = SyvoNo.Triglav.CharacterAnimationController.DirectionState;

namespace SyvoNo.Triglav.Tests
{
	/// <summary>
	/// Fields saved and player are set by StartField and read by the helpers below, so every test
	/// that touches the field calls StartField before Vitality or Pos(player) is read; the Rule
	/// tests that only build stats skip it.
	/// </summary>
	public class FieldTests : GameTest
	{
		/// <summary>
		/// Kept so a test can reload the character through Gatekeeper.loadCharacterData(saved.id)
		/// and compare what the game wrote against it.
		/// </summary>
		CharacterSaveData saved;
		PlayerController player;

		// A character made as NewGame makes one (summary and save data through Gatekeeper), then the System scene
		// as LoadSceneController enters it, until the player has control on its floor.
		PlayerController StartField(Universe.PlayerClass pc = Universe.PlayerClass.Sword, int entry = 0, System.Action<CharacterSaveData> edit = null)
		{
			// The summary is made first because its id keys the save data on the next line.
			var sum = new CharacterSummary("Alice", pc, "floor01", 0, 0, 0, 0, 0, 0f);
			// enterIndex selects the floor's entry point; Job1 passes 1 and expects
			// TriglavScenes.Floor01Entry1 as the start position.
			saved = new CharacterSaveData(Application.version, sum.id, "Alice", pc) { enterIndex = entry };
			// edit runs before both saves, so changes such as Job5's gold, experience and cleared
			// item slot are what the loaded game reads.
			edit?.Invoke(saved);
			Gatekeeper.saveCharacterSummary(sum);
			Gatekeeper.saveCharacterData(saved);
			Universe.currentCharacterSaveData = saved;
			// Both records are saved and the current save data is set before the scene loads, so
			// the scene can read them while it starts.
			StandIn.LoadScene(TriglavScenes.System);
			Driver.WaitForField();
			// Stores the instance that exists once the field is ready; after a revival (Job5)
			// PlayerController.instance is a new object while player still points at the dead one.
			return player = PlayerController.instance;
		}

		GameObject Stage { get { return StageRoot.instance.gameObject; } }
		/// <summary>
		/// The player starts at 100, so tests read a first hurt as Vitality &lt; 100 and compute
		/// losses as 100 minus Vitality.
		/// </summary>
		float Vitality { get { return player.stats.vitality.getCharged(); } }
		/// <summary>
		/// The implicit Vector3-to-Vector2 conversion drops z, so positions are compared on x and y
		/// only.
		/// </summary>
		static Vector2 Pos(Component c) { return c.transform.position; }

		// ---- jobs

		[Fact]
		public void Job1_Floors_EntryFacingJumpSaveToastAndFloorName()
		{
			StartField(entry: 1);
			Assert.Equal(TriglavScenes.Floor01Entry1, Pos(player));
			Assert.Equal(Dir.Up, player.GetComponent<CharacterAnimationController>().directionState);
			var floorText = UIStatsPanelController.instance.floorText;
			Assert.Equal(CommonHelper.makeFloorName("floor01"), floorText.text);

			// The jump point leads to floor02; the wait holds until the floor name has switched
			// and loading has ended, so the checks below see the settled floor.
			Driver.TapStage(TriglavScenes.Floor01Jump);
			Driver.RunUntil(() => FloorController.currentFloorName == "floor02" && !FloorController.isLoading, "floor02");
			// After the jump the player stands at the origin facing Down, which is what entry 0 of
			// floor02 gives.
			Assert.Equal(Vector2.zero, Pos(player));
			Assert.Equal(Dir.Down, player.GetComponent<CharacterAnimationController>().directionState);
			Assert.Equal(CommonHelper.makeFloorName("floor02"), floorText.text);
			// An alpha of 1 right after the load shows the save toast is up.
			Assert.Equal(1f, Driver.Find<CanvasGroup>("SavedToast").alpha);
			// The reloaded record shows the save made on the jump: floor02 as last floor and the
			// entry index back to 0.
			var data = Gatekeeper.loadCharacterData(saved.id);
			Assert.Equal("floor02", data.lastFloorName);
			Assert.Equal(0, data.enterIndex);
		}

		[Fact]
		public void Job2_Moving_WalksAtItsSpeedWithMarker_WallStopsIt()
		{
			StartField();
			// The test takes speed as distance per second: with a speed of 100, x after 0.5 s must
			// lie between 40 and 60, which leaves room for the frames around the tap.
			float speed = player.stats.speed.mathTotal();
			Driver.TapStage(new Vector2(200f, 0f));
			StandIn.RunSeconds(0.5f);
			Assert.InRange(Pos(player).x, speed * 0.4f, speed * 0.6f);
			// While walking, MarkerTray holds a child whose name starts with MoveTo; the tray is
			// empty again once the player arrives.
			Assert.NotNull(StageRoot.MarkerTray.Cast<Transform>().FirstOrDefault(t => t.name.StartsWith("MoveTo")));
			Driver.RunUntil(() => Pos(player).x > 195f, "the player at x 200", 3f);
			StandIn.RunSeconds(0.2f);
			Assert.InRange(Pos(player).x, 195f, 205f);
			Assert.Empty(StageRoot.MarkerTray.Cast<Transform>());

			// the right wall's inner face is at 470: the player (radius 10) stops there however far the taps go
			Driver.TapStage(new Vector2(400f, 0f));
			StandIn.RunSeconds(2f);
			Driver.TapStage(new Vector2(600f, 0f));
			StandIn.RunSeconds(2f);
			// 470 less the radius 10 gives 460; the range down to 450 allows for stopping a little
			// short of the face.
			Assert.InRange(Pos(player).x, 450f, 461f);
			Assert.Empty(StageRoot.MarkerTray.Cast<Transform>());

			// walking down-left shows the Left sprites (Right ones are up-right, as Mathfx.characterDirection has them)
			Driver.TapStage(Pos(player) + new Vector2(-100f, -50f));
			StandIn.RunSeconds(0.2f);
			Assert.Equal(Dir.Left, player.GetComponent<CharacterAnimationController>().directionState);
		}

		[Fact]
		public void Job3_Fighting_SelectHitKillExperienceDropAndLifeBar()
		{
			StartField();
			// Single fails unless floor01 holds exactly one enemy.
			var enemy = Driver.FindAll<EnemyController>().Single();
			// A fixed drop makes the dropped box findable by its item id.
			enemy.isFixedDrop = true;
			enemy.fixedDropItemID = "ring01_100";
			// Tapping the enemy selects it; the selector appears as a child within 2 s, then the
			// player walks up and hits.
			Driver.TapStage(enemy.transform.position);
			Driver.RunUntil(() => enemy.GetComponentInChildren<UICharacterSelectorController>() != null, "the selector on the enemy", 2f);
			// getCharge is the fraction of full life, so anything under 1 means a hit landed.
			Driver.RunUntil(() => enemy.stats.vitality.getCharge() < 1f, "the first hit", 10f);
			// The life bar is added only once the enemy is hurt; the boss rule shows it removed
			// again at full life.
			Driver.RunUntil(() => enemy.GetComponentInChildren<BarGaugeController>() != null, "the life bar", 1f);
			var bar = enemy.GetComponentInChildren<BarGaugeController>();
			Assert.InRange(bar.quantity, enemy.stats.vitality.getCharge() - 0.02f, enemy.stats.vitality.getCharge() + 0.02f);   // it regenerates between frames
			// Within 60 means the player walked into melee reach before hitting.
			Assert.True(Vector2.Distance(Pos(player), Pos(enemy)) < 60f);

			Vector2 deathPlace = Vector2.zero;
			// deathPlace is updated only while the enemy lives, so it keeps the last living
			// position; the drop box is then checked against it.
			Driver.RunUntil(() => { if (!enemy.stats.isDead) deathPlace = Pos(enemy); return enemy.stats.isDead; }, "the kill", 15f);
			// This enemy is worth 10 experience; the reflect rule below expects the same 10.
			Assert.Equal(10, player.stats.experience.read());
			Assert.Equal(1, player.stats.kill.read());
			var box = Driver.FindAll<TreasuryBoxController>().Single(b => b.itemID == "ring01_100");
			Assert.True(Vector2.Distance(Pos(box), deathPlace) < 1f);
			Assert.False(enemy.gameObject.activeSelf);
		}

		[Fact]
		public void Job4_HealAutoAfterASecondWhileStill_SwordSpecialHitsAround()
		{
			StartField();
			// A direct 50 takes the player from 100 to 50; the check after 0.9 s shows no healing
			// has started yet.
			Judgement.Judge(player.stats, 50f);
			// Heal switches on between 0.9 s and 1.2 s of standing still.
			StandIn.RunSeconds(0.9f);
			Assert.False(UIRoot.instance.HealButton.GetComponent<Toggle>().isOn);
			Assert.Equal(50f, Vitality, 2);
			StandIn.RunSeconds(0.3f);
			Assert.True(UIRoot.instance.HealButton.GetComponent<Toggle>().isOn);
			StandIn.RunSeconds(2f);
			Assert.InRange(Vitality, 60f, 80f);   // healSpeed 10: a tenth of the life a second, after 0.4 s

			// Near stands 40 to the right, far 200 below; both are raised to 1000 life so a single
			// special cannot kill them.
			var near = TriglavScenes.MakeEnemy(Stage, "Near", Pos(player) + new Vector2(40f, 0f));
			var far = TriglavScenes.MakeEnemy(Stage, "Far", Pos(player) + new Vector2(0f, -200f));
			near.stats.vitality_init = far.stats.vitality_init = 1000f;
			StandIn.Run(2);
			var special = UIRoot.instance.SpecialButton.GetComponent<Toggle>();
			Assert.True(special.interactable);
			// The tap applies the special at once, with no frame run in between; only the enemy 40
			// away is hit, not the one 200 away.
			Driver.Tap(UIRoot.instance.SpecialButton);
			Assert.True(near.stats.vitality.getCharge() < 1f);
			Assert.Equal(1f, far.stats.vitality.getCharge());
			Assert.NotNull(player.transform.Find("~SpecialEfect"));
			StandIn.Run(2);
			// Two frames after use the button is no longer interactable.
			Assert.False(special.interactable);

			// a player loaded with its floor, its start still waiting for the inventory: its physics steps touch no
			// button yet
			UIInventoryController.initialized = false;
			FloorController.isLoading = true;
			// Only log lines added after this count are checked, so earlier output cannot fail the
			// assertion.
			int logged = StandIn.logs.Count;
			Object.Instantiate(Resources.Load<GameObject>(Universe.playerPrefabName(Universe.PlayerClass.Sword)));
			StandIn.Run(3);
			Assert.DoesNotContain(StandIn.logs.Skip(logged), l => l.StartsWith("Exception"));
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void Job5_Death_RipSavedOrPuppetRevivesWithTenPercentPenalties(bool hasPuppet)
		{
			// Clearing items[4] removes the puppet from the default save; the next assertion
			// confirms the puppet is found only when it was kept.
			StartField(edit: d => { d.gold = 1000; d.experience = 500; if (!hasPuppet) d.items[4] = string.Empty; });
			Assert.Equal(hasPuppet, UIInventoryController.getPuppetScapegoat() >= 0);
			// 1000 damage is far over the player's 100 life, so one judgement kills.
			Judgement.Judge(player.stats, 1000f);
			Assert.True(player.stats.isDead);
			var ui = UIRoot.instance;
			Assert.Equal(UIRoot.UIState.DeadCover, UIRoot.getUIState());
			Assert.Equal(1f, ui.deadCover.alpha);
			Assert.Equal(!hasPuppet, ui.deadCoverRip.activeSelf);
			Assert.Equal(hasPuppet, ui.deadCoverRevive.activeSelf);
			// The penalty is a tenth: gold 1000 gives 100, experience 500 gives 50; without a
			// puppet nothing is taken and the character is RIP.
			Assert.Equal(hasPuppet ? "100" : "0", ui.deadCoverGoldPenaltyText.text);
			Assert.Equal(hasPuppet ? "50" : "0", ui.deadCoverExperiencePenaltyText.text);
			var data = Gatekeeper.loadCharacterData(saved.id);
			Assert.Equal(!hasPuppet, data.isRIP);
			Assert.Equal(hasPuppet ? 900 : 1000, data.gold);
			Assert.Equal(hasPuppet ? 450 : 500, data.experience);
			// The puppet item is gone either way: used up by the revival, or cleared by edit.
			Assert.DoesNotContain("puppet01_100", data.items);

			// Kept because the revived player is a new instance and the wait below needs to tell
			// the two apart.
			var dead = player;
			if (hasPuppet)
			{
				// The revival counts as done when a new initialized instance exists and SystemRoot
				// has reached Complete.
				Driver.RunUntil(() => PlayerController.instance != dead && PlayerController.instance != null && PlayerController.instance.initialized
					&& SystemRoot.state == SystemRoot.State.Complete, "the revived player", 10f);
				Assert.False(PlayerController.instance.stats.isDead);
				// The revived player keeps the reduced gold, 900.
				Assert.Equal(900, PlayerController.instance.stats.gold.read());
			}
			else
			{
				// Without a puppet the resurrect dialog opens and the old player stays dead.
				Driver.RunUntil(() => UICharacterDeleteResurrectController.instance.isOpen, "the resurrect dialog", 5f);
				Assert.True(dead.stats.isDead);
			}
		}

		[Fact]
		public void Job6_Enemy_SeesChasesAttacksThenGoesHomePastItsTerritory()
		{
			StartField();
			// Without auto-target the player does not fight back, so the enemy's own chase and hit
			// are what the test sees.
			PlayerController.isAutoTarget = false;
			// Home lies 120 below the player and the territory radius is 140, so the player starts
			// inside it.
			var home = new Vector2(0f, -120f);
			var enemy = TriglavScenes.MakeEnemy(Stage, "Guard", home);
			enemy.stats.territoryRadius_init = 140f;
			Driver.RunUntil(() => enemy.targetGameObject == player.gameObject, "the enemy sees the player", 2f);
			Driver.RunUntil(() => Vitality < 100f, "the enemy's hit", 5f);
			Assert.True(Vector2.Distance(Pos(enemy), Pos(player)) < 40f);

			// the player walks away upwards: the enemy follows until it is 140 from home, then turns back
			Driver.TapStage(new Vector2(0f, 200f));
			// Targeting an object named ~HomeTarget marks the turn home; at that moment the enemy
			// is at least the territory radius from home.
			Driver.RunUntil(() => enemy.targetGameObject != null && enemy.targetGameObject.name == "~HomeTarget", "the way home", 5f);
			Assert.True(Vector2.Distance(Pos(enemy), home) >= 140f);
			// The target clears once the enemy is back, within 40 of home.
			Driver.RunUntil(() => enemy.targetGameObject == null, "home", 5f);
			Assert.True(Vector2.Distance(Pos(enemy), home) < 40f);
		}

		// A wall (200 x 20) between them: the enemy goes round it to the player and back home, its centre never within 5 of it.
		[Fact]
		public void Job6_Enemy_ChasesRoundAWallAndGoesHomeRoundIt()
		{
			StartField();
			PlayerController.isAutoTarget = false;
			var home = new Vector2(0f, -130f);
			// The wall is centred at (0, -60) with size 200 x 20, so it spans x from -100 to 100
			// and y from -70 to -50, right across the straight line between home and the player.
			TriglavScenes.MakeWall(Stage, "Between", new Vector2(0f, -60f), new Vector2(200f, 20f));
			var enemy = TriglavScenes.MakeEnemy(Stage, "Guard", home);
			enemy.stats.territoryRadius_init = 180f;   // round the wall is inside it, the player's walk up leads out of it
			// 105 and 15 are the wall's half extents, 100 and 10, each plus 5; clear checks this
			// on every frame of a wait and returns the wait's own condition.
			System.Func<bool, bool> clear = done => { Assert.False(Mathf.Abs(Pos(enemy).x) < 105f && Mathf.Abs(Pos(enemy).y + 60f) < 15f); return done; };
			Driver.RunUntil(() => clear(Vector2.Distance(Pos(enemy), Pos(player)) < 40f), "the enemy round the wall", 5f);
			Driver.TapStage(new Vector2(0f, 150f));
			Driver.RunUntil(() => clear(enemy.targetGameObject == null), "home", 10f);
			Assert.True(Vector2.Distance(Pos(enemy), home) < 40f);
		}

		[Fact]
		public void Job6_Enemy_MissileShooterHitsWithItsMissileOnly()
		{
			StartField();
			// The archer stands 140 above with an attack distance of 120, so it shoots from afar.
			var enemy = TriglavScenes.MakeEnemy(Stage, "Archer", new Vector2(0f, 140f));
			enemy.missilePrefab = TriglavScenes.MakeMissilePrefab("Arrow", 5f);
			enemy.stats.attackDistance_init = 120f;
			Driver.RunUntil(() => Vitality < 100f, "an arrow", 5f);
			// Still more than 60 away at the first hurt, so the damage came from an arrow, not a
			// melee hit.
			Assert.True(Vector2.Distance(Pos(enemy), Pos(player)) > 60f);
			float lost = 100f - Vitality;   // arrows of 5 each, no melee hit
			Assert.Equal(Mathf.Round(lost / 5f) * 5f, lost, 2);
		}

		[Fact]
		public void Job7_Hazards_TrapMineMissileHurt_CameraShakes()
		{
			StartField();
			// The trap object starts inactive so its collider and settings are all in place before
			// it is enabled.
			var trapGo = TriglavScenes.Child(Stage, "Trap", Pos(player));
			trapGo.SetActive(false);
			var box = trapGo.AddComponent<BoxCollider2D>();
			box.size = new Vector2(40f, 40f);
			box.isTrigger = true;
			var trap = TriglavScenes.Add<TrapBase>(trapGo);
			trap.tickDamage = 12f;
			trap.tickTime = 0.5f;
			trapGo.SetActive(true);
			// The first tick lands within 0.3 s: 100 less 12 gives 88; one tickTime later, 88 less
			// 12 gives 76.
			StandIn.RunSeconds(0.3f);
			Assert.Equal(88f, Vitality, 2);
			StandIn.RunSeconds(0.5f);
			Assert.Equal(76f, Vitality, 2);
			// Two frames after the destroy the trap is gone before the mine is tested.
			Object.Destroy(trapGo);
			StandIn.Run(2);

			// A 10 mine laid on the player takes 76 to 66 and destroys itself.
			var mine = Object.Instantiate(TriglavScenes.MakeMinePrefab("Mine", 10f), Pos(player), Quaternion.identity, Stage.transform);
			StandIn.Run(3);
			Assert.Equal(66f, Vitality, 2);
			Assert.True(mine == null);

			// A 5 missile from 100 to the right takes 66 to 61.
			var missile = Object.Instantiate(TriglavScenes.MakeMissilePrefab("Shot", 5f), Pos(player) + new Vector2(100f, 0f), Quaternion.identity, Stage.transform);
			Driver.RunUntil(() => missile == null, "the missile's hit", 2f);
			Assert.Equal(61f, Vitality, 2);

			// enabled with its direction set, straight or in an arc that lands 100 on: it flies, rises and hits
			foreach (int arc in new[] { 0, 20 })
			{
				// The fields are set on the prefab before Instantiate, so the copy starts with
				// direction, arc and range already set.
				var preset = TriglavScenes.MakeMissilePrefab("Preset", 5f).GetComponent<MissileController>();
				preset.direction = Vector2.left;
				preset.isBom = arc > 0;
				preset.bomHighMax = arc;
				preset.distanceMax = 100f;
				var shot = Object.Instantiate(preset, Pos(player) + new Vector2(100f, 0f), Quaternion.identity, Stage.transform);
				float high = 0f;
				// spritePrefabOffset.y is taken as the shot's height; the highest value seen is
				// kept until the shot is destroyed.
				Driver.RunUntil(() => { if (shot != null) high = Mathf.Max(high, shot.spritePrefabOffset.y); return shot == null; }, "the shot's end", 2f);
				// Each pass costs 5: the straight shot takes 61 to 56, the arc takes 56 to 51;
				// height must be 0 for the straight shot and 16 to 20 for the arc of 20.
				Assert.Equal(arc > 0 ? 51f : 56f, Vitality, 2);
				Assert.InRange(high, arc * 0.8f, arc);
			}

			var cam = CameraVibrationController.instance.transform;
			var rest = cam.localPosition;
			// An impact with these settings moves the camera within three frames and leaves it
			// back at exactly its rest position after a further 0.5 s.
			CameraVibrationController.instance.doImpact(8f, 20, 0.3f);
			StandIn.Run(3);
			Assert.NotEqual(rest, cam.localPosition);
			StandIn.RunSeconds(0.5f);
			Assert.Equal(rest, cam.localPosition);

			var quake = TriglavScenes.Child(Stage, "Quake", Pos(player)).AddComponent<VibrationForce>();
			// An infinite radius reaches the camera from any distance.
			quake.radius = float.PositiveInfinity;
			StandIn.RunSeconds(0.3f);
			bool moved = false;
			// Any one of ten steps away from rest counts, since a single step may land back on the
			// rest position.
			for (int i = 0; i < 10; i++) { StandIn.Step(); moved |= cam.localPosition != rest; }
			Assert.True(moved);

			// one that starts before the camera's shaker shakes it once the shaker is there
			Object.Destroy(CameraVibrationController.instance);
			Object.Destroy(quake.gameObject);
			// One step lets the destroys take effect before the late quake is added, so it starts
			// without a shaker present.
			StandIn.Step();
			var late = TriglavScenes.Child(Stage, "LateQuake", Pos(player)).AddComponent<VibrationForce>();
			late.radius = float.PositiveInfinity;
			StandIn.Step();
			// The shaker is added only after the quake has started; the steps below show the quake
			// still reaches it.
			cam.gameObject.AddComponent<CameraVibrationController>();
			StandIn.RunSeconds(0.3f);
			moved = false;
			for (int i = 0; i < 10; i++) { StandIn.Step(); moved |= cam.localPosition != rest; }
			Assert.True(moved);

			// a move-checked one shakes it while it moves, not once it has stopped elsewhere
			Object.Destroy(late.gameObject);
			var rollGo = TriglavScenes.Child(Stage, "Rolling", Pos(player));
			rollGo.SetActive(false);
			var rolling = rollGo.AddComponent<VibrationForce>();
			rolling.radius = float.PositiveInfinity;
			// isCheckMove makes the force depend on movement: the loop moves it 1 right each step
			// for 20 steps, then after 0.5 s at rest every one of 20 steps must leave the camera
			// at rest.
			rolling.isCheckMove = true;
			rollGo.SetActive(true);
			moved = false;
			for (int i = 0; i < 20; i++) { rolling.transform.position += Vector3.right; StandIn.Step(); moved |= cam.localPosition != rest; }
			Assert.True(moved);
			StandIn.RunSeconds(0.5f);
			for (int i = 0; i < 20; i++) { StandIn.Step(); Assert.Equal(rest, cam.localPosition); }
		}

		// ---- the rules the jobs rest on

		static CommonStats Stats(float dmgLow = 6f, float dmgHigh = 10f, float strength = 1f, float defense = 2f, float dex = 10f,
			float luck = 0f, float leech = 0f, float reflect = 0f, float vitality = 1000f, long exp = 0)
		{
			// Defaults give damage 6 to 10, strength 1, defense 2, dexterity 10 and life 1000;
			// each test overrides only what it needs.
			var s = new CommonStats
			{
				damage_low_init = dmgLow, damage_high_init = dmgHigh, strength_init = strength, defense_init = defense,
				dexterity_init = dex, luck_init = luck, leech_init = leech, reflect_init = reflect, vitality_init = vitality, experience_init = exp,
			};
			// init is given a fresh GameObject before the stats are used.
			s.init(new GameObject("stats"));
			return s;
		}

		// Damage taken in many hits: (low, high) seen.
		static (float, float) Hits(CommonStats attacker, System.Func<CommonStats> defender, bool isSpecial = false, int count = 400)
		{
			// lo starts at the largest float so the first hit sets it.
			float lo = float.MaxValue, hi = 0f;
			for (int i = 0; i < count; i++)
			{
				// A new defender each hit keeps the damage from adding up and the defender from
				// dying part way through.
				var d = defender();
				Judgement.Judge(attacker, d, isSpecial, out long _);
				// Damage taken is full life less what is left.
				float taken = d.vitality.mathTotal() - d.vitality.getCharged();
				lo = Mathf.Min(lo, taken); hi = Mathf.Max(hi, taken);
			}
			return (lo, hi);
		}

		// A copied stat keeps its experience/kill bonuses, their counters and its lower limit; the crypto keys of
		// stats are full longs (their high half is more than the sign of the low half).
		[Fact]
		public void Rule_StatCopyKeepsItsTotal_RandomLongsFillTheHighBits()
		{
			// Experience 50 here and 10 kills below feed the two bonuses; the totals on the
			// following lines come from them.
			var s = Stats(exp: 50);
			s.kill.write(10);
			s.strength.addBasedOnExpAdd(4f, 25);    // + 4 x 50 / (4 x 25)
			s.strength.addBasedOnKillAdd(2f, 5);    // + 2 (10 kills >= 2 x 5)
			// Defense 2 reduced by 100 falls under the lower limit of 3, so its total is 3; the
			// copy made with the FloatParameterSet constructor keeps both 5 and 3.
			s.defense.addBaseReduce(100f);
			s.defense.totalLowerLimit.write(3f);
			Assert.Equal(5f, s.strength.mathTotal());
			Assert.Equal(5f, new FloatParameterSet(s.strength).mathTotal());
			Assert.Equal(3f, new FloatParameterSet(s.defense).mathTotal());

			// A shift by 32 that gives neither 0 nor -1 means the high half carries more than sign
			// extension of a 32-bit value; one of eight draws has to pass.
			System.Func<long, bool> high = v => (v >> 32) != 0 && (v >> 32) != -1;
			Assert.Contains(Enumerable.Range(0, 8).Select(_ => Mathfx.fullLongRandom()), v => high(v));
			Assert.Contains(Enumerable.Range(0, 8).Select(_ => Mathfx.fullLongRandomSeed()), v => high(v));
		}

		[Theory]
		[InlineData(0f, 2f, 5f, 9f)]       // damage 6-10 + strength 1 - defense 2
		[InlineData(0f, 100f, 1f, 1f)]     // a hit does at least 1 whatever the defense
		[InlineData(100f, 2f, 12f, 20f)]   // luck 100: every hit critical, (damage + strength) x 2 - defense
		public void Rule_Judge_DamageRangeDefenseFloorCritical(float luck, float defense, float low, float high)
		{
			// 400 random hits may miss the exact extremes, so lo may sit up to 0.5 above the
			// stated low and hi up to 0.5 below the stated high; for the first row, 6 + 1 - 2 = 5
			// and 10 + 1 - 2 = 9.
			var (lo, hi) = Hits(Stats(luck: luck), () => Stats(defense: defense));
			Assert.InRange(lo, low - 0.01f, low + 0.5f);
			Assert.InRange(hi, high - 0.5f, high + 0.01f);
		}

		[Fact]
		public void Rule_Judge_EvadeByDexterity_SpecialNeverMisses()
		{
			int judged = 0;
			System.Action<CommonStats, CommonStats> count = (a, d) => judged++;
			Judgement.OnJudgeEvent += count;
			try
			{
				// Dexterity 100 against 0 evades all 100 hits, and the event still fires for each
				// of them.
				Assert.Equal((0f, 0f), Hits(Stats(dex: 0f), () => Stats(dex: 100f), false, 100));
				Assert.Equal(100, judged);
				// A special from the same attacker never misses, so each of 20 hits does at least
				// 5.
				Assert.True(Hits(Stats(dex: 0f), () => Stats(dex: 100f), true, 20).Item1 >= 5f);
				// Against dexterity 50, some hits are evaded, giving lo 0, while others land for 5
				// or more.
				var (lo, hi) = Hits(Stats(dex: 0f), () => Stats(dex: 50f), false, 400);   // about half evaded
				Assert.Equal(0f, lo);
				Assert.True(hi >= 5f);
			}
			finally { Judgement.OnJudgeEvent -= count; }
		}

		[Fact]
		public void Rule_Judge_LeechHealsAttacker_ReflectHurtsIt_ReflectKillRaisesEvent()
		{
			var leecher = Stats(dmgLow: 20f, dmgHigh: 20f, strength: 0f, leech: 50f, vitality: 100f);
			leecher.vitality.setCharge(0.5f);
			var target = Stats(defense: 0f);
			Judgement.Judge(leecher, target, false, out long _);
			// Defense 0 and strength 0 leave 20 damage: 1000 becomes 980, and half of it, 10,
			// heals the leecher from 50 to 60.
			Assert.Equal(980f, target.vitality.getCharged(), 2);
			Assert.Equal(60f, leecher.vitality.getCharged(), 2);
			// neither leech nor reflect from a hit that isn't direct
			Judgement.Judge(leecher, target, false, false, out long _);
			Assert.Equal(60f, leecher.vitality.getCharged(), 2);

			var attacker = Stats(dmgLow: 20f, dmgHigh: 20f, strength: 0f, vitality: 100f);
			var mirror = Stats(defense: 0f, reflect: 50f);
			Judgement.Judge(attacker, mirror, false, out long _);
			// Reflect 50 returns half of the 20 dealt, so the attacker drops from 100 to 90.
			Assert.Equal(90f, attacker.vitality.getCharged(), 2);

			CommonStats killedA = null, killedBy = null;
			System.Action<CommonStats, CommonStats> onKill = (a, d) => { killedA = a; killedBy = d; };
			Judgement.OnReflectKillingEvent += onKill;
			try
			{
				// A charge of 0.05 on 100 leaves 5 life, under the 10 reflected, so the attacker
				// dies; Judge returns false and no experience is given.
				attacker.vitality.setCharge(0.05f);
				Assert.False(Judgement.Judge(attacker, mirror, false, out long exp));
				Assert.Equal(0, exp);
				Assert.False(CommonStats.checkLive(attacker));
				// The event passes the one killed first and the reflecting defender second.
				Assert.Same(attacker, killedA);
				Assert.Same(mirror, killedBy);
			}
			finally { Judgement.OnReflectKillingEvent -= onKill; }
		}

		[Fact]
		public void Rule_Judge_KillGivesExperience_DeadAreUntouched()
		{
			var victim = Stats(defense: 0f, vitality: 5f, exp: 42);
			// Five life with defense 0 dies to the default attacker's 6 to 10 plus strength 1;
			// Judge returns true and gives the victim's 42 experience.
			Assert.True(Judgement.Judge(Stats(), victim, false, true, out long exp));
			Assert.Equal(42, exp);

			victim = Stats(vitality: 100f, exp: 42);
			victim.isDead = true;
			int judged = 0;
			System.Action<CommonStats, CommonStats> count = (a, d) => judged++;
			Judgement.OnJudgeEvent += count;
			try
			{
				// A dead victim is left alone by both Judge forms: no damage, no experience and no
				// event.
				Assert.False(Judgement.Judge(Stats(), victim, true, out exp));
				Assert.False(Judgement.Judge(victim, new DamageBase { damageLow = 50f, damageHigh = 50f }));
				Assert.Equal(0, exp);
				Assert.Equal(100f, victim.vitality.getCharged());
				Assert.Equal(0, judged);
			}
			finally { Judgement.OnJudgeEvent -= count; }
		}

		[Fact]
		public void Rule_PlayerGetsExperienceOfAnEnemyKilledByItsReflect()
		{
			StartField();
			var enemy = Driver.FindAll<EnemyController>().Single();
			// Reflect 100 sends the enemy's whole hit back; at 0.01 of its life the enemy dies,
			// and the player still gets its 10 experience.
			player.stats.reflect = new FloatParameterSet(100f);
			enemy.stats.vitality.setCharge(0.01f);
			Judgement.Judge(enemy.stats, player.stats, true, out long _);   // special: never evaded
			Assert.False(CommonStats.checkLive(enemy.stats));
			Assert.Equal(10, player.stats.experience.read());
		}

		[Fact]
		public void Rule_HealOnlyWhileStill_NoAutoHealWhenOff()
		{
			// Auto heal is switched off before the field starts, so the player's setup already
			// sees it off.
			PlayerController.isAutoHeal = false;
			StartField();
			var heal = UIRoot.instance.HealButton.GetComponent<Toggle>();
			Judgement.Judge(player.stats, 50f);
			StandIn.RunSeconds(2f);
			Assert.False(heal.isOn);
			Assert.Equal(50f, Vitality, 2);

			// A manual tap turns heal on; after 1 s life has risen above 52.
			Driver.Tap(heal);
			Assert.True(heal.isOn);
			StandIn.RunSeconds(1f);
			float healed = Vitality;
			Assert.True(healed > 52f);
			// Walking away switches heal off, and life then stays where it was.
			Driver.TapStage(Pos(player) + new Vector2(150f, 0f));
			StandIn.Run(2);
			Assert.False(heal.isOn);
			healed = Vitality;
			StandIn.RunSeconds(0.5f);
			Assert.Equal(healed, Vitality, 2);
		}

		[Fact]
		public void Rule_EnemyLifeBarOnlyWhileHurt_BossDropsThroughItsCustomDropper()
		{
			StartField();
			var boss = TriglavScenes.MakeEnemy(Stage, "Boss", new Vector2(300f, 300f), isBoss: true);
			// The boss's dropper is given a fixed item so its box can be found after the kill.
			boss.GetComponent<CustomItemDropperForBoss>().fixedItemID = "sword01_900";
			StandIn.Run(2);
			Judgement.Judge(boss.stats, 10f);
			Driver.RunUntil(() => boss.GetComponentInChildren<BarGaugeController>() != null, "the boss's life bar", 1f);
			// 10 damage on a boss life of 120 leaves 110/120 on the bar.
			Assert.Equal(110f / 120f, boss.GetComponentInChildren<BarGaugeController>().quantity, 3);
			// Back at full life, the bar is gone within three frames.
			boss.stats.vitality.setCharge(1f);
			StandIn.Run(3);
			Assert.Null(boss.GetComponentInChildren<BarGaugeController>());

			Judgement.Judge(boss.stats, 1000f);
			StandIn.Run(2);
			Assert.False(boss.gameObject.activeSelf);
			// Exactly one box with the dropper's item appears.
			Assert.Single(Driver.FindAll<TreasuryBoxController>(), b => b.itemID == "sword01_900");
		}

		[Fact]
		public void Rule_DamageAlertFlashesOnlyWhileAPanelCoversTheField()
		{
			StartField();
			var alert = DamageAlertController.instance.GetComponent<Image>();
			// Damage with no panel open leaves the alert at alpha 0.
			Judgement.Judge(player.stats, 5f);
			StandIn.Run(2);
			Assert.Equal(0f, alert.color.a);

			// Tapping the treasure box opens the ItemSelect panel; damage then sets alpha 1 at
			// once, and it fades back to 0 within 0.5 s.
			Driver.TapStage(TriglavScenes.Floor01TreasuryBox);
			Driver.RunUntil(() => UIRoot.getUIState() == UIRoot.UIState.ItemSelect, "the treasure box view", 5f);
			Judgement.Judge(player.stats, 5f);
			Assert.Equal(1f, alert.color.a);
			StandIn.RunSeconds(0.5f);
			Assert.Equal(0f, alert.color.a);
		}

		[Fact]
		public void Rule_TrapControllerAndSplashLauncherHurtThePlayer()
		{
			StartField();
			player.stats.dexterity = new FloatParameterSet(0f);   // no evasion
			// At least 1 is taken whatever the defense, as Rule_Judge showed: with defense 2, 30
			// gives 28.
			float expected = Mathf.Max(1f, 30f - player.stats.defense.mathTotal());
			var trapGo = TriglavScenes.Child(Stage, "Spikes", Pos(player));
			trapGo.SetActive(false);
			var col = trapGo.AddComponent<CircleCollider2D>();
			col.radius = 16f;
			col.isTrigger = true;
			trapGo.AddComponent<TrapController>();
			trapGo.GetComponent<TrapController>().tickDamageLow = trapGo.GetComponent<TrapController>().tickDamageHigh = 30;
			trapGo.SetActive(true);
			StandIn.Run(3);
			Assert.Equal(100f - expected, Vitality, 2);
			Object.Destroy(trapGo);
			StandIn.Run(2);

			float before = Vitality;
			// The launcher stands 80 above the player and holds two inactive 5 seeds as children.
			var launcherGo = TriglavScenes.Child(Stage, "Cone", Pos(player) + new Vector2(0f, 80f));
			launcherGo.SetActive(false);
			var launcher = launcherGo.AddComponent<MissileSplashLauncher>();
			launcher.missiles = new MissileController[2];
			for (int i = 0; i < 2; i++)
			{
				var m = Object.Instantiate(TriglavScenes.MakeMissilePrefab("Seed", 5f), launcherGo.transform);
				m.SetActive(false);
				launcher.missiles[i] = m.GetComponent<MissileController>();
			}
			launcherGo.SetActive(true);
			StandIn.Run(2);
			// Two frames after enabling, the launcher object is destroyed and each seed is gone or
			// moved under Stage.
			Assert.True(launcherGo == null);
			Assert.All(launcher.missiles, m => Assert.True(m == null || m.transform.parent == Stage.transform));
			Driver.RunUntil(() => Vitality < before, "a seed's hit", 3f);
			StandIn.RunSeconds(1f);
			// One or both seeds hit, so the loss is 5 or 10.
			Assert.Contains(Mathf.Round(before - Vitality), new[] { 5f, 10f });   // 5 a seed
		}

		// ---- the enemies' options, the Axe's and Dagger's specials, a trap on a path

		// An enemy that lasts (life 1000) and hits for 10 (less the player's defense).
		EnemyController Foe(string name, Vector2 at, System.Action<EnemyController> set = null)
		{
			// Attributes are set after MakeEnemy and before set runs, so a test's set can still
			// override them.
			var e = TriglavScenes.MakeEnemy(Stage, name, at);
			e.stats.vitality_init = 1000f;
			e.stats.damage_low_init = e.stats.damage_high_init = 10f;
			set?.Invoke(e);
			return e;
		}

		// The enemy comes from 120 below; its melee reaches 20. Where it is `after` s past the player's first hurt,
		// and that hurt, tell its option apart: a mine (7, no defense) laid on the player from afar, a leap's impact on landing,
		// a dash through the player that bounces off the top wall (460) and ends 800 on (also when its hit would make it run
		// away), running away after a hit.
		[Theory]
		[InlineData("mine", 0f, 60f, 100f)]
		[InlineData("leap", 0f, 30f, 80f)]
		[InlineData("dash", 3f, 150f, 300f)]
		[InlineData("runaway", 1.5f, 180f, 260f)]
		[InlineData("dash+runaway", 3f, 150f, 300f)]
		public void Job6_EnemyOption_HurtsThePlayerAsWritten(string option, float after, float minDist, float maxDist)
		{
			StartField();
			PlayerController.isAutoTarget = false;
			var e = Foe(option, new Vector2(0f, -120f), x =>
			{
				x.stats.dexterity_init = 100f;   // never evaded
				switch (option)
				{
					// A mine worth 7 is set on the target's position from 120, a distance the
					// enemy starting 120 below already covers.
					case "mine": x.minePrefab = TriglavScenes.MakeMinePrefab("Mine", 7f); x.mineShootDistance = 120f; x.mineCooldownTime = 5f;
						x.mineSetPosition = EnemyController.MineSetPosition.Target; break;
					case "leap": x.isUseLeapAttack = true; x.leapAttackCooldownTime = 5f; x.leapAttackDistance = new MinMaxFloat(60f, 140f);
						x.leapAttackSeppd = 10f; x.leapAttackHighMax = 40f; x.leapAttackEndPointOffsetDistance = 20f; x.leapAttackImpactRadius = 80f; break;
					// The option string picks between the two dash rows: plain dash keeps
					// isRunawayOnHit off, dash+runaway turns it on.
					case "dash": case "dash+runaway": x.isDashAttack = true; x.dashAttackMoveSpeed = 10f; x.dashAttackDistance = 800f; x.dashAttackRestTime = 2f;
						x.dashAttackTickTime = 0.5f; x.dashAttackRange = 30f; x.stats.attackDistance_init = 120f; x.isRunawayOnHit = option != "dash"; break;
					// isWallThrough lets the running enemy ignore walls.
					case "runaway": x.isWallThrough = true; x.isRunawayOnHit = true; x.runawayDistance = 200f; x.stats.attackDistance_init = 60f; break;
				}
			});
			Driver.RunUntil(() => Vitality < 100f, "the first hurt", 3f);
			// A mine deals a flat 7; any other option deals 10 less the player's defense.
			Assert.Equal(100f - (option == "mine" ? 7f : 10f - player.stats.defense.mathTotal()), Vitality, 2);
			StandIn.RunSeconds(after);
			Assert.InRange(Vector2.Distance(Pos(e), Pos(player)), minDist, maxDist);
			// Rows with after 0 are checked at the moment of the hurt while the target is still
			// set; the others have dropped their target by then.
			Assert.Equal(after > 0f, e.targetGameObject == null);
		}

		[Fact]
		public void Job6_EnemyOption_WanderRoamsWhileNoOneIsInSight()
		{
			StartField();
			// A view radius of 10 keeps the player, about 424 away, out of sight, so only
			// wandering moves it 50 from its post.
			var e = Foe("Wanderer", new Vector2(300f, -300f), x => { x.isWander = true; x.wanderTheGScoreToStopAt = 100000; x.stats.viewRadius_init = 10f; });
			Driver.RunUntil(() => Vector2.Distance(Pos(e), new Vector2(300f, -300f)) > 50f, "a wander 50 from home", 1f);
			Assert.Null(e.targetGameObject);
		}

		// "Healer-Chief" finds its parent Chief by name, walks into heal range, heals it after the delay, dies with it.
		[Fact]
		public void Job6_EnemyOption_HealerHealsItsParentAndDiesWithIt()
		{
			StartField();
			var chief = Foe("Chief", new Vector2(300f, 300f), x =>
			{
				// The toggle off and on makes the enable step see isHealParent set.
				x.gameObject.SetActive(false);   // a heal parent is listed on enable
				x.isHealParent = true;
				// With its own healing off, any rise in the chief's life comes from the healer.
				x.stats.healSpeed_init = 0f;
				x.gameObject.SetActive(true);
			});
			var healer = Foe("Healer-Chief", new Vector2(300f, 100f), x => { x.isHealer = true; x.healRange = 100f; x.healPower = 2f;
				x.healStartDelay = 0.5f; x.isDieByParentDead = true; });
			StandIn.Run(3);
			Assert.Same(chief, healer.healTarget);
			// The healer's name loses its -Chief part once it has found its parent.
			Assert.Equal("Healer", healer.name);
			Judgement.Judge(chief.stats, 500f);
			StandIn.RunSeconds(0.9f);
			Assert.True(Vector2.Distance(Pos(healer), Pos(chief)) <= 100f);
			// 500 of 1000 leaves 0.5, still unchanged after 0.9 s while the healer walks up and
			// waits out its delay.
			Assert.Equal(0.5f, chief.stats.vitality.getCharge(), 3);
			StandIn.RunSeconds(1f);
			Assert.True(chief.stats.vitality.getCharge() > 0.6f);   // 1/healPower of the life a second
			Judgement.Judge(chief.stats, 1000f);
			StandIn.Run(2);
			Assert.True(healer.stats.isDead);
		}

		// A chicken far from home (> 0.8 view radius) goes home when a blow takes it under 60 % while a friend fights on.
		[Fact]
		public void Job6_EnemyOption_ChickenRunsHomeUnder60Percent()
		{
			StartField();
			PlayerController.isAutoTarget = false;
			var home = new Vector2(0f, -300f);
			// Life 100 makes the blows below plain percentages.
			var chicken = Foe("Chicken", home, x => { x.isChicken = true; x.stats.vitality_init = 100f; });
			Foe("Friend", new Vector2(60f, 0f));
			StandIn.Run(3);
			// Moved to (0, -40), 260 from home, which is far beyond its view radius.
			chicken.transform.position = new Vector3(0f, -40f);
			Driver.RunUntil(() => chicken.targetGameObject == player.gameObject, "the chicken's fight", 1f);
			// After 30 damage it is at 70 % and keeps fighting; after 20 more it is at 50 %, under
			// 60, and heads home.
			Judgement.Judge(chicken.stats, 30f);
			StandIn.Run(2);
			Assert.Same(player.gameObject, chicken.targetGameObject);
			Judgement.Judge(chicken.stats, 20f);
			StandIn.Run(2);
			Assert.Equal("~HomeTarget", chicken.targetGameObject.name);
			Driver.RunUntil(() => chicken.targetGameObject == null, "home", 5f);
			Assert.True(Vector2.Distance(Pos(chicken), home) < 40f);
		}

		// Both wait (toggle on) for a target; the Axe walks up and strikes its target alone from 2 x its attack distance
		// (40); the Dagger strikes all within 80 of the tapped point at once, later a selected target wherever it is.
		[Theory]
		[InlineData(Universe.PlayerClass.Axe)]
		[InlineData(Universe.PlayerClass.Dagger)]
		public void Job4_Special_AxeOnItsTarget_DaggerOnTheTappedPointOrTarget(Universe.PlayerClass pc)
		{
			StartField(pc);
			PlayerController.isAutoTarget = false;
			// Fixed mode holds both enemies in place, and defense 0 lets any hit show.
			System.Action<EnemyController> still = x => { x.isFixedMode = true; x.stats.defense_init = 0f; };
			var ogre = Foe("Ogre", new Vector2(0f, -200f), still);
			// The imp stands 30 right of and 30 above the ogre, about 56 from the player once the
			// Axe stands by the ogre.
			var imp = Foe("Imp", new Vector2(30f, -170f), still);
			var special = UIRoot.instance.SpecialButton.GetComponent<Toggle>();
			StandIn.Run(2);
			Driver.Tap(UIRoot.instance.SpecialButton);
			Assert.True(special.isOn);
			// The Dagger's point (-40, -200) is 40 from the ogre and about 76 from the imp, so
			// both lie within 80.
			var point = pc == Universe.PlayerClass.Axe ? Pos(ogre) : new Vector2(-40f, -200f);
			Driver.TapStage(point);
			Driver.RunUntil(() => ogre.stats.vitality.getCharge() < 1f, "the special's hit", 3f);
			StandIn.Run(2);
			Assert.False(special.interactable);
			Assert.False(special.isOn);
			float dist = Vector2.Distance(Pos(player), Pos(ogre));
			if (pc == Universe.PlayerClass.Axe)
			{
				Assert.InRange(dist, 60f, 80f);
				Assert.Equal(1f, imp.stats.vitality.getCharge());   // 56 from the player: a blow around it would reach
				Assert.NotNull(player.transform.Find("~SpecialEfect"));
				return;
			}
			// The Dagger strikes without walking: the player is still over 190 from the ogre, and
			// the effect sits on the tapped point.
			Assert.True(dist > 190f);
			Assert.True(imp.stats.vitality.getCharge() < 1f);
			Assert.True(Vector2.Distance(point, Pos(Stage.transform.Find("~SpecialEfect"))) < 0.01f);
			// After 5.5 s the special is ready again; the imp is then selected and hit at once
			// from over 150 away.
			StandIn.RunSeconds(5.5f);
			float impLife = imp.stats.vitality.getCharged();
			Driver.TapStage(Pos(imp));
			Driver.Tap(UIRoot.instance.SpecialButton);
			Assert.True(imp.stats.vitality.getCharged() < impLife);
			Assert.True(Vector2.Distance(Pos(player), Pos(imp)) > 150f);
		}

		// A trap on a DOTweenPath with isRewindOnHit: back to its start, paused, when it hits the player.
		[Fact]
		public void Job7_TrapOnAPath_RewindsToItsStartOnHit()
		{
			StartField();
			var go = TriglavScenes.Child(Stage, "Roller", new Vector2(-150f, 0f));
			go.SetActive(false);
			var path = go.AddComponent<DG.Tweening.DOTweenPath>();
			path.wps.Add(new Vector3(150f, 0f));
			// One waypoint at x 150 over 2 s, linear, is 150 a second from -150, so after 0.5 s
			// the trap is near -75, within -80 to -70.
			path.duration = 2f;
			path.easeType = DG.Tweening.Ease.Linear;
			var box = go.AddComponent<BoxCollider2D>();
			box.size = new Vector2(40f, 40f);
			box.isTrigger = true;
			var trap = TriglavScenes.Add<TrapBase>(go);
			trap.isRewindOnHit = true;
			trap.tickDamage = 5f;
			go.SetActive(true);
			StandIn.RunSeconds(0.5f);
			Assert.InRange(Pos(go.transform).x, -80f, -70f);
			Driver.RunUntil(() => Vitality < 100f, "the roller's hit", 1f);
			StandIn.RunSeconds(1f);
			// A single tick of 5 leaves 95, and the trap waits back at its start.
			Assert.Equal(95f, Vitality, 2);
			Assert.Equal(new Vector2(-150f, 0f), Pos(go.transform));
			// Clearing isPause restarts the path from its start, and 0.5 s later it is near -75
			// again.
			trap.isPause = false;
			StandIn.RunSeconds(0.5f);
			Assert.InRange(Pos(go.transform).x, -80f, -70f);
		}
	}
}
