// The flag system (FlagController, FlagChecker) and the objects it drives, on floor01 as the example builds it, with
// the flag objects added under the floor's StageRoot and their FlagActionEvents wired as the Inspector would.
using System;
using System.Collections.Generic;
using System.Linq;
using SyvoNo.Triglav.Example;
using UnityEngine;
using Xunit;
using static SyvoNo.Triglav.Example.TriglavScenes;
using FA = SyvoNo.Triglav.FlagControllerActionType;
using Pat = SyvoNo.Triglav.FlagController_FlagDataSet;
using RndSet = SyvoNo.Triglav.FlagController_RandomPrefabSet;
using PosSet = SyvoNo.Triglav.FlagController_InstantiationPositionSet;
using ShufSet = SyvoNo.Triglav.FlagController_ShufflePrefabSet;

namespace SyvoNo.Triglav.Tests
{
	// What a scene's onCompleteActions would hold: an IFlagAction; counts its calls.
	public class CountingFlagAction : MonoBehaviour, FlagController.IFlagAction
	{
		/// <summary>
		/// Counts every doAction call whatever the action type, so a test can check that a
		/// completion hook ran exactly once.
		/// </summary>
		public int count;
		public void doAction(FlagControllerActionType actionsType) { count++; }
	}

	public class FlagTests : GameTest
	{
		/// <summary>
		/// Tag list handed to each zone and door that must react to the player only.
		/// </summary>
		static readonly string[] PlayerTag = { "Player" };
		/// <summary>
		/// Set again by every Enter, because loading the System scene brings up a new player and
		/// stage.
		/// </summary>
		PlayerController player;
		GameObject stage;
		/// <summary>
		/// Summary id of the saved character; Enter reloads the save by it, and the assertions read
		/// the saved flags and floor back through it.
		/// </summary>
		string id;

		// A saved character (extra items after the class's own) put on floor01 through the System scene.
		void Boot(Universe.PlayerClass cls = Universe.PlayerClass.Sword, params string[] items)
		{
			// The summary names floor01, so entering the System scene puts the character on that
			// floor.
			var sum = new CharacterSummary("Alice", cls, "floor01", 0, 0, 0, 0, 0, 0f);
			var data = new CharacterSaveData(Application.version, sum.id, "Alice", cls);
			// Extra items go into the first empty inventory slot and those after it; Array.IndexOf
			// gives -1 when no slot is empty, so the extras need enough free slots to fit.
			int slot = Array.IndexOf(data.items, string.Empty);
			foreach (var item in items) data.items[slot++] = item;
			// Both the summary and the data are saved before Enter, because Enter reads the
			// character back from Gatekeeper rather than using these objects.
			Gatekeeper.saveCharacterSummary(sum);
			Gatekeeper.saveCharacterData(data);
			id = sum.id;
			Enter();
		}

		void Enter()
		{
			// Reloading from the save means a second Enter picks up whatever the first run saved,
			// such as the flags and the last floor.
			Universe.currentCharacterSaveData = Gatekeeper.loadCharacterData(id);
			StandIn.LoadScene(TriglavScenes.System);
			// Waits for the field before reading the singletons, which are only valid once the
			// floor is up.
			Driver.WaitForField();
			player = PlayerController.instance;
			stage = StageRoot.instance.gameObject;
		}

		GameObject Obj(string name, float x = 300f, float y = -300f, GameObject parent = null)
		{
			// Objects go under the stage unless a parent is given, at (300, -300) by default; the
			// zones are placed at other x values so they don't overlap it.
			return Child(parent ?? stage, name, new Vector2(x, y));
		}

		// A T on a new object under the stage, built inactive so that Awake sees the fields (as in a loaded scene).
		T On<T>(Action<T> setup = null, float x = 300f, float y = -300f) where T : Component
		{
			var go = Obj(typeof(T).Name, x, y);
			go.SetActive(false);
			var c = Add<T>(go);
			setup?.Invoke(c);
			go.SetActive(true);
			return c;
		}

		/// <summary>
		/// Reads the serialized FlagActionEvent field by name; the field name differs between
		/// components (m_Actions, m_actions, m_enterActions), so callers pass it where it isn't the
		/// default.
		/// </summary>
		static FlagActionEvent Ev(Component c, string field = "m_Actions") { return SerializedEvent<FlagActionEvent>(c, field); }

		static void Zone(Component c)
		{
			// A 40 by 40 trigger box: zones placed 100 apart don't overlap, and the player
			// standing on a zone's centre is inside it.
			var box = c.gameObject.AddComponent<BoxCollider2D>();
			box.size = new Vector2(40f, 40f);
			box.isTrigger = true;
		}

		// The player steps onto an object (the next physics step tells the triggers), and back to the entry.
		void Visit(Component at) { player.transform.position = at.transform.position; StandIn.Run(2); }
		void Away() { player.transform.position = Vector3.zero; StandIn.Run(2); }

		void JumpToFloor02()
		{
			// Standing on the floor01 jump point starts the floor change; waiting on both the
			// floor name and the loading flag makes sure the load has finished before the test
			// goes on.
			player.transform.position = Floor01Jump;
			Driver.RunUntil(() => FloorController.currentFloorName == "floor02" && !FloorController.isLoading, "floor02");
		}

		// Word `index`: the bits of `use` take part, with the values in `bits`.
		static Pat[] P(int index, int use, int bits)
		{
			// Word index maps to flags index*16 to index*16+15: P(2, ...) drives flags 32 and 33,
			// P(3, 0b100, ...) flag 50, P(5, 1, 1) flag 80.
			var d = new Pat(index, bits);
			// Reflection sets useBit0 to useBit15 from the mask; for use 0b11 only useBit0 and
			// useBit1 are true, so bits above them are left alone even when `bits` has them set.
			for (int n = 0; n < 16; n++) typeof(Pat).GetField("useBit" + n).SetValue(d, (use & (1 << n)) != 0);
			return new[] { d };
		}

		/// <summary>
		/// A sprite renderer gives the template something visible to copy.
		/// </summary>
		static GameObject Prefab(string name) { var go = Template(name); go.AddComponent<SpriteRenderer>(); return go; }
		/// <summary>
		/// Turns (prefab, weight) pairs into the weighted list that FlagAction_InstantiateRandom
		/// draws from.
		/// </summary>
		static List<RndSet> Weighted(params (GameObject prefab, int weight)[] p) { return p.Select(x => new RndSet { prefab = x.prefab, weight = x.weight }).ToList(); }
		static bool Flag(int i) { return FlagController.CheckFlag(i); }
		/// <summary>
		/// Static so that a delegate to a static method, with no target object, can count its
		/// calls.
		/// </summary>
		static int staticNotified;
		static void CountStatic() { staticNotified++; }

		// ---- jobs

		[Fact]
		public void Job1_FlagSetInvertAndCheckToAction_WorkFlagsClearOnFloorLoad_FlagsSavedAndLoaded()
		{
			// A plain Sword character on floor01 with no extra items.
			Boot();
			// Word 2 with use 0b11 and bits 0b01 sets flag 32 and clears flag 33; work word 0 with
			// bit 0 sets work flag 0.
			var set = On<FlagAction_FlagSet>(s => { s.flagsPattern = P(2, 0b11, 0b01); s.workFlagsPattern = P(0, 1, 1); });
			// Invert uses only the use mask 0b10, so it flips flag 33 and ignores the bits value
			// of 0.
			var invert = On<FlagAction_FlagInvert>(s => s.flagsPattern = P(2, 0b10, 0));
			var reward = Obj("Reward");
			reward.SetActive(false);
			// The checker needs flags 32 and 33 and work flag 0 all set; after the lever only flag
			// 32 is, so the reward stays hidden until the invert.
			On<FlagCheckToAction>(c =>
			{
				c.actionsType = FA.match;
				c.flagPattern.AND_FlagsPattern = P(2, 0b11, 0b11);
				c.flagPattern.AND_WorkFlagsPattern = P(0, 1, 1);
				Ev(c, "m_actions").AddListener(t => reward.SetActive(true));
			});
			// The lever forwards its action to the flag setter, as an Inspector-wired
			// FlagActionToAction would.
			var lever = On<FlagActionToAction>(l => Ev(l).AddListener(set.doSetFlagsAction));
			StandIn.Run(2);

			lever.doAction();
			Assert.True(Flag(32) && !Flag(33) && FlagController.flags_work[0] && !reward.activeSelf);
			invert.doFlagInvertAction(FA.enter);
			// Flipping flag 33 on completes the checker's pattern, so the reward is shown right
			// away, without stepping the game.
			Assert.True(Flag(32) && Flag(33) && reward.activeSelf);

			// the jump to floor02 clears the work flags and saves the flags with the character
			JumpToFloor02();
			Assert.True(!FlagController.flags_work[0] && Flag(32));
			// Eight strings of sixteen digits hold 512 flags, 64 per string; flags 32 and 33 show
			// as 0003 in the third group of four digits of the first string, and every other
			// string stays all zero.
			Assert.Equal(new[] { "0000000300000000" }.Concat(Enumerable.Repeat(new string('0', 16), 7)), Gatekeeper.loadCharacterData(id).flagData);

			// a new run: the flags come back from the save
			FlagController.flags.SetAll(false);
			Enter();
			// The save recorded floor02 at the jump, so the new run starts there.
			Assert.Equal("floor02", FloorController.currentFloorName);
			Assert.True(Flag(32) && Flag(33) && !Flag(34));
		}

		[Fact]
		public void Job2_Door_OpensWhenPatternMatches_ClosesWhenItStops()
		{
			Boot();
			int opened = 0;
			// No player visit happens here: the door reacts to the work-flag change alone.
			var door = On<DoorController>(d =>
			{
				Zone(d);
				d.door = Obj("Leaf", 0f, 0f, d.gameObject);
				d.targetTags = PlayerTag;
				// Work word 1 bit 0 is work flag 16; setFlags word 3 bit 2 is flag 50.
				d.flagPattern.AND_WorkFlagsPattern = P(1, 1, 1);
				d.setFlags = P(3, 0b100, 0b100);
				Ev(d, "m_openActions").AddListener(t => opened++);
			}, 250f, -150f);
			StandIn.Run(2);
			Assert.True(door.door.activeSelf);

			FlagController.SetFlags(FlagController.flags_work, P(1, 1, 1));
			// On the match the leaf hides, flag 50 is set and the open actions fire once.
			Assert.True(!door.door.activeSelf && Flag(50) && opened == 1);

			FlagController.SetFlags(FlagController.flags_work, P(1, 1, 0));
			// Losing the match shows the leaf again, but the open actions stay at one call,
			// because closing doesn't fire them.
			Assert.True(door.door.activeSelf && opened == 1);
		}

		[Fact]
		public void Job3_Triggers_EnterExit_StartOnce_WaitDelay_CallAndClassSwitch()
		{
			// An Axe character, so the class switch picks its Axe actions.
			Boot(Universe.PlayerClass.Axe);
			var log = new List<string>();
			var zone = On<TriggerToAction>(z =>
			{
				Zone(z);
				z.targetTags = PlayerTag;
				Ev(z, "m_enterActions").AddListener(t => log.Add("enter " + t));
				Ev(z, "m_exitActions").AddListener(t => log.Add("exit " + t));
			}, 250f, -150f);
			var start = On<StartToAction>(s => Ev(s, "m_actions").AddListener(t => log.Add("start")));
			var wait = On<FlagAction_WaitToAction>(w => { w.wait = 1f; Ev(w).AddListener(t => log.Add("waited")); });
			// Each loop pass captures its own `c`, because a foreach variable is fresh per
			// iteration, so each listener logs its own class name.
			var sw = On<FlagAction_SwitchActionByPlayerClass>(s => { foreach (var c in new[] { "Sword", "Axe", "Dagger" }) Ev(s, "m_" + c + "Actions").AddListener(t => log.Add(c)); });
			// The delay listener comes first, but its "waited" entry shows up only after the
			// delay, behind the switch's output.
			var lever = On<FlagActionToAction>(l => { Ev(l).AddListener(wait.doDelayAction); Ev(l).AddListener(sw.doSwitchAction); });
			StandIn.Run(3);
			Assert.Equal(new[] { "start" }, log);
			// After firing once the StartToAction is gone (Unity's == null holds for a destroyed
			// object), so it can't fire again.
			Assert.True(start == null);

			lever.doAction();
			lever.doAction();
			// Two lever presses give two synchronous Axe entries, and neither the Sword nor the
			// Dagger list runs.
			Assert.Equal(new[] { "start", "Axe", "Axe" }, log);
			// 0.8 seconds is less than the 1 second wait, so nothing is logged yet.
			StandIn.RunSeconds(0.8f);
			Assert.DoesNotContain("waited", log);
			StandIn.RunSeconds(0.4f);
			// Together 1.2 seconds have passed, and the two delay requests gave a single "waited",
			// so a request made while already waiting starts no second wait.
			Assert.Single(log, "waited");
			wait.doDelayAction(FA.enter);   // switched off while waiting: it waits again once back on
			wait.gameObject.SetActive(false);
			wait.gameObject.SetActive(true);
			wait.doDelayAction(FA.enter);
			StandIn.RunSeconds(1.2f);
			// The second count comes from the request made after reactivation; the test expects
			// exactly two in total.
			Assert.Equal(2, log.Count(x => x == "waited"));

			log.Clear();
			Visit(zone);
			Away();
			// The event argument prints as the action type, so each entry shows the list it came
			// from and the type passed with it.
			Assert.Equal(new[] { "enter enter", "exit exit" }, log);
		}

		[Fact]
		public void Job4_ObjectActions_ChangeTheirTargets()
		{
			Boot();
			// One event carries every object action below, so a single Invoke drives them all in
			// the order added.
			var ev = Ev(On<FlagActionToAction>());
			GameObject a = Obj("A"), b = Obj("B"), doomed = Obj("Doomed"), found = Obj("Found"), holder = Obj("Holder");
			// B starts inactive and is expected active after the event.
			b.SetActive(false);
			Obj("Child1", 0f, 0f, holder);
			Obj("Child2", 0f, 0f, holder);
			var behaviour = On<TriggerToAction>(Zone);
			var collider = behaviour.GetComponent<BoxCollider2D>();
			var rend = Obj("Painted").AddComponent<SpriteRenderer>();
			rend.sharedMaterials = new[] { new Material(Shader.Find("Sprites/Default")) { name = "Old" } };
			var anim = On<SpriteAnimation>(s =>
			{
				s.gameObject.AddComponent<SpriteRenderer>();
				var frame = new SpriteAnimation.SpriteAnimationDataSet { sprite = BlankSprite("frame") };
				s.spriteList = new[] { frame, frame };
				s.commonFrameTime = 0.1f;
				s.isPause = true;
			});
			var source = Obj("Speaker").AddComponent<AudioSource>();
			source.playOnAwake = false;
			source.clip = BlankClip("chime", 2f);

			ev.AddListener(On<FlagAction_SetActive>(x => x.targets = new[] { new FlagAction_SetActive.FlagAction_SetActive_DataSet { target = a, active = false } }).doSetActiveAction);
			ev.AddListener(On<FlagAction_SetActiveDeactive>(x => x.targets = new[] { b }).doSetActiveAction);
			ev.AddListener(On<FlagAction_SetEnable>(x => x.targets = new[] { new FlagAction_SetEnable.FlagAction_SetEnable_DataSet { target = behaviour, enable = false } }).doSetEnableAction);
			ev.AddListener(On<FlagAction_SetEnableCollider>(x => x.targets = new[] { new FlagAction_SetEnableCollider.FlagAction_SetEnableCollider_DataSet { target = collider, enable = false } }).doSetEnableColliderAction);
			ev.AddListener(On<FlagAction_SetTransform>(x => x.targets = new[] { new FlagAction_SetTransform.FlagAction_SetTransform_DataSet
				{ target = a.transform, setPosition = true, position = new Vector3(10f, 20f, 0f), setRotation = true, rotationEulerAngles = new Vector3(0f, 0f, 90f), setScale = true, localScale = new Vector3(2f, 2f, 1f) } }).doSetTransformAction);
			// Two ways to name a target: a direct reference, or a root plus a path found under it
			// (stage/Found).
			ev.AddListener(On<FlagAction_Destroy>(x => x.targets = new[] { new FlagAction_Destroy.FlagAction_Destroy_DataSet { target = doomed },
				new FlagAction_Destroy.FlagAction_Destroy_DataSet { targetFindRoot = stage.transform, targetPath = "Found" } }).doDestroyAction);
			ev.AddListener(On<FlagAction_DestroyChilds>(x => x.targets = new[] { holder.transform }).doDestroyAction);
			ev.AddListener(On<FlagAction_ChangeMaterial>(x => x.targets = new[] { new FlagAction_ChangeMaterial.FlagAction_ChangeMaterial_DataSet
				{ target = rend, materials = new[] { new Material(Shader.Find("Sprites/Default")) { name = "New" } } } }).doAction);
			ev.AddListener(On<FlagAction_PlaySpriteAnimation>(x => x.target = new[] { anim }).doPlayAnimationAction);
			ev.AddListener(On<FlagAction_PlayAudioSource>(x => x.target = new[] { new FlagAction_PlayAudioSource.DataSet { target = source.transform } }).doPlayAudioSourceAction);
			var cv = On<FlagAction_CameraVibration>();
			ev.AddListener(t => cv.doAction());
			// Two steps let the newly built actions run their Awake and Start before the event.
			StandIn.Run(2);
			Assert.False(source.isPlaying);
			var cam = CameraVibrationController.instance.transform;
			// The camera's rest position is taken before the event, so a shake shows as a
			// different local position afterwards.
			var camRest = cam.localPosition;

			ev.Invoke(FA.enter);
			// Unity's Destroy takes effect at the end of the frame, so the steps are needed before
			// the destroyed objects read as null.
			StandIn.Run(3);
			Assert.True(!a.activeSelf && b.activeSelf);
			Assert.False(behaviour.enabled || collider.enabled);
			Assert.Equal(new Vector3(10f, 20f, 0f), a.transform.localPosition);
			Assert.Equal(90f, a.transform.localEulerAngles.z, 3);   // set once, not turned again
			Assert.Equal(new Vector3(2f, 2f, 1f), a.transform.localScale);
			Assert.True(doomed == null && found == null);
			Assert.Equal(0, holder.transform.childCount);
			Assert.Equal("New", rend.materials[0].name);
			Assert.False(anim.isPause);
			Assert.True(source.isPlaying);
			// The camera is expected to be still off its rest position three steps after the shake
			// began.
			Assert.NotEqual(camRest, cam.localPosition);

			// the same actions in a prefab, their targets inside it: the copy's actions change the copy's parts
			var kit = Template("Kit");
			var part = Child(kit, "Part");
			// CountingFlagAction stands in as any MonoBehaviour target; the cast below is needed
			// because the data set's field takes a MonoBehaviour.
			Behaviour partB = part.AddComponent<CountingFlagAction>();
			Collider2D partC = part.AddComponent<BoxCollider2D>();
			Renderer partR = part.AddComponent<SpriteRenderer>();
			partR.sharedMaterials = new[] { new Material(Shader.Find("Sprites/Default")) { name = "Old" } };
			kit.AddComponent<FlagAction_SetEnable>().targets = new[] { new FlagAction_SetEnable.FlagAction_SetEnable_DataSet { target = (MonoBehaviour)partB } };
			kit.AddComponent<FlagAction_SetEnableCollider>().targets = new[] { new FlagAction_SetEnableCollider.FlagAction_SetEnableCollider_DataSet { target = partC } };
			kit.AddComponent<FlagAction_SetTransform>().targets = new[] { new FlagAction_SetTransform.FlagAction_SetTransform_DataSet { target = part.transform, setPosition = true, position = new Vector3(5f, 6f, 0f) } };
			kit.AddComponent<FlagAction_ChangeMaterial>().targets = new[] { new FlagAction_ChangeMaterial.FlagAction_ChangeMaterial_DataSet
				{ targetFindRoot = kit.transform, targetPath = "Part", materials = new[] { new Material(Shader.Find("Sprites/Default")) { name = "New" } } } };
			// Unity's Instantiate points references to objects inside the copied hierarchy at
			// their copies, so the copy's actions, including the findRoot-plus-path one, reach the
			// copy's Part.
			var copy = UnityEngine.Object.Instantiate(kit);
			copy.GetComponent<FlagAction_SetEnable>().doSetEnableAction(FA.enter);
			copy.GetComponent<FlagAction_SetEnableCollider>().doSetEnableColliderAction(FA.enter);
			copy.GetComponent<FlagAction_SetTransform>().doSetTransformAction(FA.enter);
			copy.GetComponent<FlagAction_ChangeMaterial>().doAction(FA.enter);
			var copyPart = copy.transform.Find("Part");
			Assert.False(copyPart.GetComponent<CountingFlagAction>().enabled || copyPart.GetComponent<BoxCollider2D>().enabled);
			Assert.Equal(new Vector3(5f, 6f, 0f), copyPart.localPosition);
			Assert.Equal("New", copyPart.GetComponent<Renderer>().materials[0].name);
		}

		[Fact]
		public void Job5_Spawning_InstantiateTreasuryBoxRandomAndSetters()
		{
			Boot();
			var crate = Prefab("Crate");
			var marks = Enumerable.Range(0, 3).Select(i => Obj("Mark" + i, 200f + 60f * i, -200f).transform).ToArray();
			// The copy is named Crate1 and placed at marks[0]; the test finds it as a direct child
			// of the Instantiate object.
			var ins = On<FlagAction_Instantiate>(x => x.prefabs = new[] { new FlagController_InstantiationSet { prefab = crate, instanceName = "Crate1", position = marks[0] } });
			var tb = On<FlagAction_InstantiateTreasuryBox>(x => x.prefabs = new[] { new FlagController_InstantiationTreasuryBoxSet { itemID = "x01_150" } }, 100f);
			var counter = On<CountingFlagAction>();
			var rnd = On<FlagAction_InstantiateRandom>(r =>
			{
				r.positions = marks.Select(m => new PosSet { transform = m }).ToList();
				r.defaultPrefabs = Weighted((Prefab("Gem"), 1));
				// Completion goes to the IFlagAction on this transform; counter.count shows how
				// many times it ran.
				r.onCompleteActions = counter.transform;
			});
			var lever = On<FlagActionToAction>(l => { Ev(l).AddListener(ins.doInstantiateAction); Ev(l).AddListener(tb.doInstantiateAction); Ev(l).AddListener(rnd.doInstantiateRandomAction); });
			StandIn.Run(2);

			lever.doAction();
			Assert.Equal(marks[0].position, ins.transform.Find("Crate1").position);
			// The treasury box is found by position, since it is expected at the position of the
			// object that spawned it (x = 100).
			var box = Driver.FindAll<TreasuryBoxController>().Single(x => x.transform.position == tb.transform.position);
			Assert.Equal("x01_150", box.itemID);
			// One weighted prefab and three positions: every mark gets a Gem as its first child.
			Assert.All(marks, m => Assert.StartsWith("Gem", m.GetChild(0).name));
			Assert.True(rnd.isComplete && counter.count == 1);

			// on Awake: PrefabSetter places, PrefabRandomSetter places fixed then weighted, ShufflePosition swaps
			On<PrefabSetter>(s => s.prefabs = new[] { new PrefabSetterDataSet { prefab = crate, position = marks[1], instanceName = "Set1" } });
			// Transform.Find looks only at direct children, so Set1 is expected right under the
			// stage.
			Assert.Equal(marks[1].position, stage.transform.Find("Set1").position);
			var tray = Obj("Tray");
			var spots = Enumerable.Range(0, 3).Select(i => Obj("Spot" + i, -200f - 60f * i, -200f).transform).ToArray();
			On<PrefabRandomSetter>(s =>
			{
				// Min and max of 2 give exactly two weighted copies, and the fixed prefab comes on
				// top, three children in all.
				s.instantiateCount = new MinMaxInt(2, 2);
				s.fixedPrefabs = new[] { Prefab("Fixed") };
				s.prefabs = new[] { new PrefabWithWeight { prefab = Prefab("Never"), weight = 0 }, new PrefabWithWeight { prefab = Prefab("Weighted"), weight = 1 } };
				s.parent = tray.transform;
				s.positions = spots;
			});
			// Names are sorted before comparing because their order isn't fixed; the weight-0
			// Never prefab never shows up.
			Assert.Equal(new[] { "Fixed", "Weighted", "Weighted" }, tray.transform.Cast<Transform>().Select(t => t.name).OrderBy(n => n));
			// Positions sorted by x: a shuffle may swap which spot stands where, but the set of
			// places has to stay the same.
			var places = spots.Select(t => t.position).OrderBy(p => p.x).ToList();
			On<ShufflePosition>(s => s.targets = spots);
			Assert.Equal(places, spots.Select(t => t.position).OrderBy(p => p.x));
		}

		[Fact]
		public void Job6_ItemsAndRecords()
		{
			// Besides the class's own items the character carries one key, and the test expects
			// the Nostrum check to pass as well.
			Boot(Universe.PlayerClass.Sword, "key01_100");
			var log = new List<string>();
			var has = On<FlagAction_ItemToAction>(x =>
			{
				x.orItemNameAry = new[] { new ItemCheckDataSet { itemName = "Key", isPossession = true } };
				x.andItemNameAry = new[] { new ItemCheckDataSet { itemName = "Nostrum", isPossession = true } };
				Ev(x).AddListener(t => log.Add("has"));
			});
			var hasNot = On<FlagAction_ItemToAction>(x =>
			{
				x.orItemNameAry = new[] { new ItemCheckDataSet { itemName = "Key", isPossession = false } };
				Ev(x).AddListener(t => log.Add("hasNot"));
			});
			var remove = On<FlagAction_ItemRemove>(x =>
			{
				x.itemNameAry = new[] { new ItemRemoveDataSet { itemName = "Key", isMultiple = true } };
				Ev(x).AddListener(t => log.Add("removed"));
			});
			var ev = Ev(On<FlagActionToAction>());
			// Two rounds of the same three listeners. Round one: the key is there, so "has" fires,
			// "hasNot" doesn't, and the key is removed. Round two: no key, so only "hasNot" fires,
			// and the remove logs nothing since nothing is left to take.
			for (int i = 0; i < 2; i++) { ev.AddListener(has.doAction); ev.AddListener(hasNot.doAction); ev.AddListener(remove.doAction); }
			ev.Invoke(FA.enter);
			Assert.Equal(new[] { "has", "removed", "hasNot" }, log);
			Assert.False(UIInventoryController.checkItem("Key"));

			// Every type in the game assembly whose name starts with FlagAction_Record; the count
			// pins down exactly thirteen.
			var recorders = typeof(FlagAction_RecordGambling).Assembly.GetTypes().Where(t => t.Name.StartsWith("FlagAction_Record")).ToList();
			Assert.Equal(13, recorders.Count);
			// Half a second of play passes first; the recorded onTopOfTriglavTime is then expected
			// above zero.
			StandIn.RunSeconds(0.5f);
			foreach (var type in recorders)
			{
				var m = type.GetMethod("doRecord");
				// Recorders with a parameter are called with match and those without get none, so
				// one loop covers both signatures.
				m.Invoke(Obj(type.Name).AddComponent(type), m.GetParameters().Length == 0 ? null : new object[] { FA.match });
			}
			var r = PlayerController.getRecord();
			Assert.All(new[] { r.arenaClear, r.mirrorClear, r.fatmanUltraKill, r.gamble, r.craftHelm, r.kaiseiKills, r.lastBossKill, r.lunaticKills,
				r.mimicKills, r.bananaTrade, r.craftRing }, n => Assert.Equal(1, n));
			Assert.True(r.nomissClear && r.triglavClear && r.onTopOfTriglavTime > 0f);
			// The record also has to reach the save data the player builds, not just the live
			// record.
			Assert.Equal(1, player.getUpdatedSaveData().records.gamble);
		}

		[Fact]
		public void Job7_Music_PlaysOnEnter_FadesOnExit_OneShotStopsAtItsEnd()
		{
			Boot();
			var bgm = On<FlagAction_PlayBGM>(x => x.audioClipData = new[] { new BGMController.BGMController_DataSet { audioClip = BlankClip("theme", 3f), loop = true, fadeoutTime = 0.5f } });
			// Enter and exit both go to the same BGM action; the action type passed with the call
			// tells it to play or to stop.
			var zone = On<TriggerToAction>(z => { Zone(z); z.targetTags = PlayerTag; Ev(z, "m_enterActions").AddListener(bgm.doPlayBGMAction); Ev(z, "m_exitActions").AddListener(bgm.doPlayBGMAction); }, 250f, -150f);

			Visit(zone);
			StandIn.Run(5);
			var data = bgm.audioClipData[0];
			var source = data.source;
			Assert.Same(data, Universe.currentBGM);
			// The loaded clip plays looped at the BGM priority, and its data set becomes the
			// current BGM.
			Assert.True(source.isPlaying && source.loop && source.priority == Universe.BGMPriority);
			BGMController.Play(data);   // the same music again: it starts over, the old play fades
			Away();
			StandIn.Run(5);
			// Leaving starts the fade and the current BGM is cleared at once.
			Assert.True(AudioFader.fadeoutCheck(source.transform) && Universe.currentBGM == null);
			StandIn.RunSeconds(0.6f);
			// 0.6 seconds is past the 0.5 second fade, after which the source is destroyed and the
			// data set no longer holds it.
			Assert.True(source == null && data.source == null);

			var jingle = On<FlagAction_PlayBGM>(x => x.audioClipData = new[] { new BGMController.BGMController_DataSet { audioClip = BlankClip("jingle", 1f) } });
			jingle.doPlayBGMAction(FA.enter);
			StandIn.Run(5);
			var once = jingle.audioClipData[0].source;
			Assert.True(once.isPlaying);
			StandIn.RunSeconds(1.1f);
			// A one-shot of 1 second without loop is gone after 1.1 seconds and leaves no current
			// BGM.
			Assert.True(once == null && Universe.currentBGM == null);

			// a BGM zone: its music inside in place of the outside music, which starts again on leaving
			Func<string, FlagAction_PlayBGM> music = n => On<FlagAction_PlayBGM>(x => x.audioClipData = new[] { new BGMController.BGMController_DataSet { audioClip = BlankClip(n, 3f), loop = true } });
			FlagAction_PlayBGM outside = music("field"), inside = music("cave");
			// The zone sits at x = 350, clear of the earlier zone at 250 with its 40-wide box.
			var bgmZone = On<TriggerToBGMAction>(z => { Zone(z); z.targetTags = PlayerTag; Ev(z, "m_enterActions").AddListener(inside.doPlayBGMAction); Ev(z, "m_exitActions").AddListener(outside.doPlayBGMAction); }, 350f, -150f);
			outside.doPlayBGMAction(FA.enter);
			StandIn.Run(5);
			Visit(bgmZone);
			StandIn.Run(5);
			Assert.Same(inside.audioClipData[0], Universe.currentBGM);
			Away();
			StandIn.Run(5);
			Assert.Same(outside.audioClipData[0], Universe.currentBGM);
			outside.doPlayBGMAction(FA.exit);   // switched off while its exit waits: the next exit still stops it
			outside.gameObject.SetActive(false);
			outside.gameObject.SetActive(true);
			outside.doPlayBGMAction(FA.exit);
			StandIn.Run(5);
			Assert.Null(Universe.currentBGM);
		}

		[Fact]
		public void Job8_MagicSquareFloorToggleAndFloorJump()
		{
			// The four disks are given as 09, 07, 01, 03, while the square's prefabs are listed 1,
			// 3, 7, 9.
			Boot(Universe.PlayerClass.Sword, "magicdisk09_100", "magicdisk07_100", "magicdisk01_100", "magicdisk03_100");
			int cleared = 0;
			var square = On<MagicSquareController>(m =>
			{
				m.numberSpaces = Enumerable.Range(0, 4).Select(i => Obj("Space" + i, 0f, 0f, m.gameObject).transform).ToArray();
				m.attachedDiskPrefabs = new[] { Prefab("Disk1"), Prefab("Disk3"), Prefab("Disk7"), Prefab("Disk9") };
				Ev(m, "onClear").AddListener(t => cleared++);
			});
			// Entering spaces 0 to 2: the test expects Disk9 on space 0 and Disk1 on space 2, with
			// no clear yet.
			for (int i = 0; i < 3; i++) square.onEnter(i);
			Assert.StartsWith("Disk9", square.numberSpaces[0].GetChild(0).name);
			Assert.StartsWith("Disk1", square.numberSpaces[2].GetChild(0).name);
			Assert.True(!UIInventoryController.checkItem("Disk9") && cleared == 0);
			square.onEnter(3);
			// The clear is checked one step after the fourth space, and by then every space is
			// empty again.
			StandIn.Run(1);
			Assert.Equal(1, cleared);
			Assert.All(square.numberSpaces, s => Assert.Equal(0, s.childCount));

			// Each toggle's close and open views are its own children; a new toggle starts closed.
			Func<FloorToggle> toggle = () => On<FloorToggle>(t => { t.closeView = Obj("Close", 0f, 0f, t.gameObject); t.openView = Obj("Open", 0f, 0f, t.gameObject); });
			FloorToggle t1 = toggle(), t2 = toggle();
			Assert.True(t1.closeView.activeSelf && !t1.openView.activeSelf);
			t1.setOpen(true);
			StandIn.RunSeconds(0.5f);
			Assert.True(t1.openView.activeSelf && !t1.closeView.activeSelf);
			Assert.Equal(Vector3.one, t1.openView.transform.localScale);
			t2.setOpen(true);
			StandIn.RunSeconds(0.5f);
			// Opening the second toggle closes the first, so only one of the two is open at a
			// time.
			Assert.False(t1.isOpen);
			Assert.True(t1.closeView.activeSelf && !t1.openView.activeSelf && t2.openView.activeSelf);

			JumpToFloor02();
			Assert.Equal(0, FloorController.currentEntryIndex);
			// Entry 0 of floor02 puts the player at the origin, and the save records floor02 as
			// the last floor.
			Assert.Equal(Vector2.zero, (Vector2)player.transform.position);
			Assert.Equal("floor02", Gatekeeper.loadCharacterData(id).lastFloorName);
		}

		// ---- the rules they rest on

		// flags: word 0 = 0b01; work flags: word 0 = 0b01
		[Theory]
		[InlineData(0, 0, 0, 0, 0, 0, 0, 0, false)]          // nothing asked: no match
		[InlineData(0b11, 0b11, 0, 0, 0, 0, 0, 0, true)]     // OR: one used bit agrees
		[InlineData(0b11, 0b10, 0, 0, 0, 0, 0, 0, false)]    // OR: none agrees
		[InlineData(0, 0, 0, 0, 0b11, 0b01, 0, 0, true)]     // AND: all agree
		[InlineData(0, 0, 0, 0, 0b11, 0b11, 0, 0, false)]    // AND: one disagrees
		[InlineData(0, 0, 0, 0, 0b01, 0b11, 0, 0, true)]     // AND: an unused bit's value is ignored
		[InlineData(0b1, 0b1, 0, 0, 0, 0, 0b1, 0, false)]    // OR holds, the work AND fails
		[InlineData(0, 0, 0b1, 0b1, 0b10, 0, 0, 0, true)]    // work OR and flags AND both hold
		[InlineData(0b10, 0b10, 0b1, 0, 0, 0, 0, 0, false)]  // OR over flags and work flags: none agrees
		public void Rule_CheckFlags_OrAndWork(int orUse, int orBits, int orWUse, int orWBits, int andUse, int andBits, int andWUse, int andWBits, bool expected)
		{
			// Flag 0 and work flag 0 are set and every other bit of word 0 is clear, so a used bit
			// 0 agrees when its value is 1 and a used bit 1 agrees when its value is 0.
			FlagController.flags[0] = true;
			FlagController.flags_work[0] = true;
			// A use mask of 0 gives an empty pattern list, so that group asks nothing. In the last
			// case flags OR asks bit 1 = 1 (flag 1 is clear) and work OR asks bit 0 = 0 (work flag
			// 0 is set): neither agrees.
			Func<int, int, Pat[]> p = (use, bits) => use == 0 ? new Pat[0] : P(0, use, bits);
			Assert.Equal(expected, FlagController.CheckFlags(FlagController.flags, FlagController.flags_work,
				p(orUse, orBits), p(orWUse, orWBits), p(andUse, andBits), p(andWUse, andWBits)));
		}

		[Fact]
		public void Rule_SetAndInvert_TouchOnlyUsedBits_AndNotifyOnChange()
		{
			int notified = 0;
			staticNotified = 0;
			// The int passed with each callback is only a key here; the assertions count calls per
			// change.
			FlagController.flagCheckerList.addCallback(1, () => notified++);
			// a callback may register another while notified, here a static method (no target)
			FlagController.flagCheckerList.addCallback(2, () => FlagController.flagCheckerList.addCallback(3, CountStatic));
			FlagController.flags[17] = FlagController.flags[19] = true;
			// Flags 17 and 19 start set. The mask 0b0101 uses bits 0 and 2 of word 1: flag 16
			// becomes set, flag 18 stays clear, and flags 17 and 19 are left alone. Flag 16
			// changes, so callbacks run once.
			FlagController.SetFlags(FlagController.flags, P(1, 0b0101, 0b0011));
			Assert.Equal(new[] { true, true, false, true }, Enumerable.Range(16, 4).Select(Flag));
			Assert.Equal(1, notified);
			// The same values again change nothing, so no callback runs.
			FlagController.SetFlags(FlagController.flags, P(1, 0b0101, 0b0001));
			Assert.Equal(1, notified);
			// The mask 0b1100 flips flags 18 and 19 whatever the bits say: 18 turns on and 19
			// turns off.
			FlagController.InvertFlags(FlagController.flags, P(1, 0b1100, 0b1111));
			Assert.Equal(new[] { true, true, true, false }, Enumerable.Range(16, 4).Select(Flag));
			Assert.Equal(2, notified);
			// The static callback registered during a notification has run once across the two
			// notifying changes.
			Assert.Equal(1, staticNotified);
			Assert.Equal(3, FlagController.flags.Cast<bool>().Count(f => f));
		}

		[Fact]
		public void Rule_FlagStrings_RoundTrip_EmptyMeansClear()
		{
			// 63 and 64 sit on either side of the boundary between the first and second 64-flag
			// strings; 511 is the last of 512.
			var on = new[] { 0, 63, 64, 200, 511 };
			foreach (var i in on) FlagController.flags[i] = true;
			// A fresh save's flag array fixes the number of strings, which convertToStr fills in
			// place.
			var strs = new CharacterSaveData(Application.version, "x", "x", Universe.PlayerClass.Dagger).flagData;
			FlagController.convertToStr(ref strs);
			Assert.Equal(8, strs.Length);
			FlagController.flags.SetAll(false);
			FlagController.convertFromStr(strs);
			Assert.Equal(on, Enumerable.Range(0, 512).Where(Flag));
			// A fresh save's flag data, read back in, clears every flag set by the round trip.
			FlagController.convertFromStr(new CharacterSaveData(Application.version, "y", "y", Universe.PlayerClass.Axe).flagData);
			Assert.DoesNotContain(true, FlagController.flags.Cast<bool>());
		}

		[Fact]
		public void Rule_Door_OpensForItsKeyWhichIsUsedUp()
		{
			Boot(Universe.PlayerClass.Sword, "key01_100");
			Func<float, DoorController> make = x => On<DoorController>(d =>
			{
				Zone(d);
				d.door = Obj("Leaf", 0f, 0f, d.gameObject);
				d.targetTags = PlayerTag;
				d.itemName = "Key";
				d.flagPattern.AND_FlagsPattern = P(4, 1, 1);
				d.setFlags = P(5, 1, 1);
			}, x, -150f);
			// Two doors with the same key, pattern and flag settings, but only one key in the
			// inventory.
			DoorController door1 = make(250f), door2 = make(350f);
			StandIn.Run(2);
			Assert.True(door1.door.activeSelf && door2.door.activeSelf);

			Visit(door1);
			// The first door opens, sets flag 80 (word 5 bit 0) and uses up the key.
			Assert.True(!door1.door.activeSelf && Flag(80) && !UIInventoryController.checkItem("Key"));
			Away();
			Visit(door2);
			// With the key used up the second door stays shut, and the first stays open.
			Assert.True(door2.door.activeSelf && !door1.door.activeSelf);
		}

		[Fact]
		public void Rule_Triggers_FireOnlyWhileTheirFlagCheckMatches()
		{
			Boot();
			var log = new List<string>();
			// Each zone gets its own FlagChecker needing flag 96 (word 6 bit 0).
			Action<Component> gated = c => { Zone(c); Add<FlagChecker>(c.gameObject).flagPattern.AND_FlagsPattern = P(6, 1, 1); };
			var z1 = On<TriggerToAction>(z => { gated(z); z.targetTags = PlayerTag; Ev(z, "m_enterActions").AddListener(t => log.Add("action " + t)); }, 250f, -150f);
			var z2 = On<TriggerToBGMAction>(z => { gated(z); z.targetTags = PlayerTag; Ev(z, "m_enterActions").AddListener(t => log.Add("bgm " + t)); }, 350f, -150f);
			// This zone sets no target tags, and still fires when the player passes once its check
			// matches.
			var z3 = On<TriggerToItemAndFlagAndAction>(z =>
			{
				gated(z);
				z.itemNameAry = new[] { new ItemRemoveDataSet { itemName = "Nostrum" } };
				z.flagsPattern = P(7, 1, 1);
				Ev(z).AddListener(t => log.Add("item " + t));
			}, 450f, -150f);
			var zones = new Component[] { z1, z2, z3 };
			StandIn.Run(2);

			foreach (var z in zones) { Visit(z); Away(); }
			Assert.Empty(log);
			// With the check failing, the item zone neither fires nor takes the Nostrum.
			Assert.True(UIInventoryController.checkItem("Nostrum"));

			FlagController.setByIndex(96, true);
			foreach (var z in zones) { Visit(z); Away(); }
			// The BGM zone's enter-actions listener is expected to log both enter and exit, while
			// the action zone logs only enter; the item zone passes match.
			Assert.Equal(new[] { "action enter", "bgm enter", "bgm exit", "item match" }, log);
			// The item zone also sets flag 112 (word 7 bit 0) and removes the Nostrum.
			Assert.True(Flag(112) && !UIInventoryController.checkItem("Nostrum"));
		}

		[Fact]
		public void Rule_InstantiateRandom_WeightsShuffleAndNestedCompletion()
		{
			Boot();
			var marks = Enumerable.Range(0, 3).Select(i => Obj("Mark" + i, 200f + 60f * i, -200f).transform).ToArray();
			Func<Action<FlagAction_InstantiateRandom>, FlagAction_InstantiateRandom> make = setup => On<FlagAction_InstantiateRandom>(r =>
			{
				r.positions = marks.Select(m => new PosSet { transform = m }).ToList();
				// Every spawner made here starts with a weight-0 prefab that must never appear and
				// a weight-5 default.
				r.defaultPrefabs = Weighted((Prefab("Never"), 0), (Prefab("Def"), 5));
				setup(r);
			});
			// "(Clone)" is stripped and the names sorted, so only which prefabs spawned is
			// compared, not where.
			Func<List<string>> spawned = () => marks.SelectMany(m => m.Cast<Transform>()).Select(t => t.name.Replace("(Clone)", "")).OrderBy(n => n).ToList();
			// The destroyed children go away only at frame end, hence the step before the next
			// case.
			Action clear = () => { foreach (var m in marks) CommonHelper.AllDestroyChilds(m); StandIn.Run(1); };

			// fewer shuffle prefabs than positions: used in order, the rest weighted (weight 0 never)
			make(r => r.prefabs = new List<ShufSet> { new ShufSet { prefab = Prefab("A") }, new ShufSet { prefab = Prefab("B") } }).doInstantiateRandomAction(FA.enter);
			// Two shuffle prefabs take two of the three marks, and the third falls back to the
			// weighted default, Def.
			Assert.Equal(new[] { "A", "B", "Def" }, spawned());
			clear();
			var few = make(r => { r.prefabs = new List<ShufSet> { new ShufSet { prefab = Prefab("A") } }; r.defaultPrefabs = new List<RndSet>(); });
			few.doInstantiateRandomAction(FA.enter);   // and no default list: the shuffle prefabs only
			// With one shuffle prefab and an empty default list only one thing spawns, and the
			// spawner still reports complete.
			Assert.True(few.isComplete && spawned().SequenceEqual(new[] { "A" }));
			clear();

			// more: shuffled, three distinct of the four
			make(r => r.prefabs = "CDEF".Select(ch => new ShufSet { prefab = Prefab(ch.ToString()) }).ToList()).doInstantiateRandomAction(FA.enter);
			var picked = spawned();
			// Four shuffle prefabs for three marks: three different ones are picked and none
			// repeats.
			Assert.Equal(3, picked.Distinct().Count());
			Assert.All(picked, n => Assert.Contains(n, new[] { "C", "D", "E", "F" }));
			clear();

			// nested: a room prefab with its own spawner; the parent completes once, after every room has
			var room = Template("Room");
			var innerR = Add<FlagAction_InstantiateRandom>(Child(room, "Spawner"));
			innerR.positions = new List<PosSet> { new PosSet { transform = Child(room, "Spot").transform } };
			innerR.defaultPrefabs = Weighted((Prefab("Gem"), 1));
			var counter = On<CountingFlagAction>();
			// The parent's only default is the room, so each mark gets a room copy holding its own
			// spawner.
			var parent = make(r => { r.defaultPrefabs = Weighted((room, 1)); r.onCompleteActions = counter.transform; });
			StandIn.Run(1);
			parent.doInstantiateRandomAction(FA.enter);
			// GetComponentInChildren on each mark finds the spawner inside that mark's room copy.
			var rooms = marks.Select(m => m.GetComponentInChildren<FlagAction_InstantiateRandom>()).ToList();
			Assert.All(rooms, r => Assert.Same(parent, r.parentInstantiateRandom));
			StandIn.Run(1);
			// The rooms haven't spawned yet, so the parent isn't complete and its completion
			// action hasn't run.
			Assert.False(parent.isComplete);
			foreach (var r in rooms)
			{
				// The count stays zero until the last room completes, so the parent's completion
				// waits for all of them.
				Assert.Equal(0, counter.count);
				r.doInstantiateRandomAction(FA.enter);
				Assert.True(r.isComplete);
			}
			Assert.True(parent.isComplete && counter.count == 1);
			// Each room's spawner is a child of its room, so going to its parent reaches the
			// room's Spot, which is expected to hold a Gem.
			Assert.All(rooms, r => Assert.StartsWith("Gem", r.transform.parent.Find("Spot").GetChild(0).name));
		}
	}
}
