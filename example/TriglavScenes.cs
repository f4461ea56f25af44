// The start's scene and prefab builders: what Unity's scene and prefab files would hold, built in code from the
// game's own components, with only the fields and children those components look up or are handed, blank
// placeholder art, and the game's data files. Used by the example program and by the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SyvoNo.Triglav.Example
{
	public static partial class TriglavScenes
	{
		// Build order (Title = 1, Load = 2, NewGame = 3 as UIExitDialogController counts them); 0 is the LVL error screen.
		public const int LVLErrorIndex = 0, TitleIndex = 1, LoadIndex = 2, NewGameIndex = 3, SystemIndex = 4, FirstFloorIndex = 5;
		/// <summary>
		/// Named from Universe.SystemSceneName so the game's own load of the System scene finds
		/// this registration.
		/// </summary>
		public const string LVLError = "LVLError", Title = "Title", Load = "Load", NewGame = "NewGame", System = Universe.SystemSceneName;

		// The game's data files as the build copies them (src/Data -> <output>/Data).
		public static string dataDir = Path.Combine(AppContext.BaseDirectory, "Data");

		// Scenes in build order, then the Resources prefabs. Call after StandIn.Reset().
		public static void Register()
		{
			StandIn.RegisterScene(LVLErrorIndex, LVLError, BuildLVLError);
			StandIn.RegisterScene(TitleIndex, Title, BuildTitle);
			StandIn.RegisterScene(LoadIndex, Load, BuildLoad);
			StandIn.RegisterScene(NewGameIndex, NewGame, BuildNewGame);
			StandIn.RegisterScene(SystemIndex, System, BuildSystem);
			// Floors follow in the order of FloorNameDefine.names, from index 5 up; each closure
			// holds its own floor name.
			int index = FirstFloorIndex;
			foreach (var floorName in FloorNameDefine.names.Keys)
			{
				string name = floorName;
				StandIn.RegisterScene(index++, name, () => BuildFloor(name));
			}
			RegisterPrefabs();
		}

		// ---- Resources ("Universe", "Player" + class, "AudioSE", "AudioUI", "Selector", "MoveTo", life gauges, "TreasuryBox")

		public static void RegisterPrefabs()
		{
			StandIn.RegisterResource("Universe", MakeUniversePrefab());
			// One player prefab per class, registered under the name the game asks for.
			foreach (Universe.PlayerClass pc in Enum.GetValues(typeof(Universe.PlayerClass)))
				StandIn.RegisterResource(Universe.playerPrefabName(pc), MakePlayerPrefab(pc));
			StandIn.RegisterResource("AudioSE", MakeAudioPrefab("AudioSE"));
			StandIn.RegisterResource("AudioUI", MakeAudioPrefab("AudioUI"));
			StandIn.RegisterResource("Selector", MakeSelectorPrefab());
			StandIn.RegisterResource("MoveTo", Template("MoveTo", true));
			StandIn.RegisterResource("EnemyLifeGauge", MakeLifeGaugePrefab("EnemyLifeGauge", 4f));
			StandIn.RegisterResource("EnemyBossLifeGauge", MakeLifeGaugePrefab("EnemyBossLifeGauge", 8f));
			StandIn.RegisterResource("TreasuryBox", MakeTreasuryBoxPrefab());
		}

		public static GameObject MakeUniversePrefab()
		{
			var go = Template("Universe");
			Add<Universe>(go);
			return go;
		}

		// A player: PlayerController with the class's stats, its animations (Blank stands, Idle swings the weapon with
		// one key frame, Walk), a body on the Player layer, and the camera that follows it.
		public static GameObject MakePlayerPrefab(Universe.PlayerClass playerClass)
		{
			var go = Template(Universe.playerPrefabName(playerClass));
			go.tag = PlayerController.playerTag;
			go.layer = LayerMask.NameToLayer("Player");
			var pc = Add<PlayerController>(go);
			pc.playerClass = playerClass;
			var s = pc.stats;
			s.dispName = playerClass.ToString();
			// Shared base stats; the switch below overrides some per class, e.g. Axe hits 10-16
			// with attack time 30 and speed 3.5, while Sword keeps the base.
			s.damage_low_init = 6f; s.damage_high_init = 10f; s.strength_init = 1f; s.defense_init = 2f; s.dexterity_init = 10f;
			s.vitality_init = 100f; s.attackTime_init = 20f; s.attackDistance_init = 40f; s.speed_init = 4f;
			s.special_init = 5f; s.specialAtkDistAmp_init = 2f; s.healSpeed_init = 10f; s.luck_init = 5f;
			switch (playerClass)
			{
				case Universe.PlayerClass.Axe: s.damage_low_init = 10f; s.damage_high_init = 16f; s.attackTime_init = 30f; s.speed_init = 3.5f; break;
				case Universe.PlayerClass.Dagger: s.damage_low_init = 4f; s.damage_high_init = 7f; s.attackTime_init = 14f; s.speed_init = 4.5f; s.dexterity_init = 20f; break;
			}
			pc.specialEffectPrefab = Template("SpecialEffect");
			pc.healEffectPrefab = Template("HealEffect");
			pc.puppetEffectPrefab = Template("PuppetEffect");
			pc.deadEffectPrefab = Template("DeadEffect");
			pc.attackSE = new[] { new AudioClipDataSet { clip = BlankClip("attack"), randomVolume = new MinMaxFloat(0.8f, 1f), randomPitch = new MinMaxFloat(0.9f, 1.1f) } };
			AddAnimations(go, CharacterAnimationController.State.Blank, CharacterAnimationController.State.Idle, CharacterAnimationController.State.Walk);
			var rb = go.AddComponent<Rigidbody2D>();
			rb.bodyType = RigidbodyType2D.Dynamic;
			go.AddComponent<CircleCollider2D>().radius = 10f;

			var cam = Child(go, "Main Camera");
			cam.tag = "MainCamera";
			// Pulled back along z so the stage lies in front of the camera; size 420 shows 840
			// units, that is pixels, top to bottom.
			cam.transform.localPosition = new Vector3(0f, 0f, -1000f);
			var camera = cam.AddComponent<Camera>();
			camera.orthographic = true;
			camera.orthographicSize = 420f;
			Add<CameraVibrationController>(cam);
			return go;
		}

		public static GameObject MakeAudioPrefab(string name)
		{
			var go = Template(name);
			go.AddComponent<AudioSource>().playOnAwake = false;
			Add<AutoDestroyByNotPlayingAudio>(go);
			return go;
		}

		// The target marker PlayerController hangs on a selected character.
		public static GameObject MakeSelectorPrefab()
		{
			var go = Template("Selector");
			var sel = Add<UICharacterSelectorController>(go);
			var pivot = Child(go, "Pivot");
			sel.pivot = pivot.transform;
			var frame = Child(pivot, "Selector");
			sel.selector = frame.AddComponent<SpriteRenderer>();
			sel.selector.sprite = BlankSprite("selector", 16, 16);
			sel.text = Child(pivot, "Name").AddComponent<TextMesh>();
			return go;
		}

		public static GameObject MakeLifeGaugePrefab(string name, float height)
		{
			var go = Template(name);
			var bar = Add<BarGaugeController>(go);
			bar.frame = Child(go, "Frame").AddComponent<SpriteRenderer>();
			bar.frame.sprite = BlankSprite("gauge_frame", 4, 4);
			bar.bar = Child(go, "Bar").AddComponent<SpriteRenderer>();
			bar.bar.sprite = BlankSprite("gauge_bar", 4, 4);
			bar.barSize = new Vector2(32f, height);
			return go;
		}

		// A treasure box on the TreasuryBox layer; the item id is set by whoever places it.
		public static GameObject MakeTreasuryBoxPrefab()
		{
			var go = Template("TreasuryBox");
			SetupTreasuryBox(go, string.Empty);
			return go;
		}

		static void SetupTreasuryBox(GameObject go, string itemID)
		{
			go.layer = LayerMask.NameToLayer("TreasuryBox");
			go.AddComponent<SpriteRenderer>().sprite = BlankSprite("treasurybox", 24, 24);
			var box = Add<TreasuryBoxController>(go);
			box.itemID = itemID;
			box.openedSprite = BlankSprite("treasurybox_opened", 24, 24);
			go.AddComponent<CircleCollider2D>().radius = 12f;
		}

		// An enemy's missile (EnemyController.missilePrefab, MissileTurret): a kinematic body with a trigger, and the
		// four direction views DirectionPrefabBase switches.
		public static GameObject MakeMissilePrefab(string name = "Missile", float damage = 5f)
		{
			var go = Template(name);
			var missile = Add<MissileController>(go);
			missile.damageSet = new DamageBase { damageLow = damage, damageHigh = damage };
			// One view per direction index, named after its DirectionState value.
			for (int d = 0; d < missile.directionPrefabs.Length; d++)
			{
				var view = Child(go, ((CharacterAnimationController.DirectionState)d).ToString());
				view.AddComponent<SpriteRenderer>().sprite = BlankSprite(name, 8, 8);
				missile.directionPrefabs[d] = view;
			}
			// Kinematic so it is moved by script rather than by physics; the trigger reports hits
			// without pushing.
			go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
			var col = go.AddComponent<CircleCollider2D>();
			col.radius = 4f;
			col.isTrigger = true;
			return go;
		}

		// An enemy's mine (EnemyController.minePrefab): a trigger that hurts the player.
		public static GameObject MakeMinePrefab(string name = "Mine", float damage = 10f, float mineTime = 3f)
		{
			var go = Template(name);
			var mine = Add<MineController>(go);
			mine.damageSet = new DamageBase { damageLow = damage, damageHigh = damage };
			mine.mineTime = mineTime;
			go.AddComponent<SpriteRenderer>().sprite = BlankSprite(name, 16, 16);
			var col = go.AddComponent<CircleCollider2D>();
			col.radius = 12f;
			col.isTrigger = true;
			return go;
		}

		// ---- characters' animations

		// One SpriteAnimation child per state (used for all four directions); "Idle" of a player and "Attack" of an
		// enemy carry the key frame that lands the hit.
		public static CharacterAnimationController AddAnimations(GameObject owner, params CharacterAnimationController.State[] states)
		{
			var sets = new List<CharacterAnimationController.AnimationSet>();
			foreach (var state in states)
			{
				// Idle is the attack state only for a player.
				bool isAttack = state == CharacterAnimationController.State.Attack
					|| (state == CharacterAnimationController.State.Idle && owner.GetComponent<PlayerController>() != null);
				var child = Child(owner, state.ToString());
				child.AddComponent<SpriteRenderer>();
				var anim = Add<SpriteAnimation>(child);
				anim.commonFrameTime = 0.1f;
				var sprite = BlankSprite(owner.name + "_" + state, 24, 32);
				// A hitting animation has three frames with only the middle one as key; the others
				// have two plain frames.
				anim.spriteList = isAttack
					? new[] { Frame(sprite, false), Frame(sprite, true), Frame(sprite, false) }
					: new[] { Frame(sprite, false), Frame(sprite, false) };
				var set = new CharacterAnimationController.AnimationSet { state = state };
				// The same animation serves every direction.
				for (int d = 0; d < set.directions.Length; d++) set.directions[d] = anim;
				sets.Add(set);
			}
			var cac = Add<CharacterAnimationController>(owner);
			cac.animationSets = sets.ToArray();
			return cac;
		}

		static SpriteAnimation.SpriteAnimationDataSet Frame(Sprite sprite, bool isKey)
		{
			return new SpriteAnimation.SpriteAnimationDataSet { sprite = sprite, isKey = isKey };
		}

		// ---- placeholder art and data

		// A blank sprite; one unit is one pixel (the stage is measured in pixels).
		public static Sprite BlankSprite(string name, int width = 32, int height = 32)
		{
			var tex = new Texture2D(width, height) { name = name };
			// Pivot at the centre, one pixel per unit.
			var sprite = Sprite.Create(tex, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 1f);
			sprite.name = name;
			return sprite;
		}

		public static AudioClip BlankClip(string name, float seconds = 0.1f)
		{
			// Mono at 44100 Hz; 0.1 s is 4410 samples.
			return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
		}

		public static TextAsset DataFile(string relativePath)
		{
			return StandIn.TextAssetFromFile(Path.Combine(dataDir, relativePath));
		}

		// The drop lists in src/Data/DropList, mobs' list weighted first.
		public static ItemDropController MakeItemDropper(string list = "mob", float notEmptyWeight = 100f)
		{
			return new ItemDropController
			{
				lists = new[] { new ItemDropListSet { listText = DataFile(Path.Combine("DropList", list + ".txt")), notEmptyWeight = notEmptyWeight, weight = 1 } }
			};
		}

		// ---- small shared helpers

		// A prefab root: inactive so nothing runs while it is a template; its clones are active.
		public static GameObject Template(string name, bool isUI = false)
		{
			var go = isUI ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
			// Made inactive before any component is added, so none of them wakes on the template.
			go.SetActive(false);
			StandIn.MarkTemplate(go);
			return go;
		}

		public static GameObject Child(GameObject parent, string name, Vector3? localPosition = null)
		{
			var go = new GameObject(name);
			// false keeps the local position at zero instead of keeping the world placement.
			go.transform.SetParent(parent.transform, false);
			if (localPosition.HasValue) go.transform.localPosition = localPosition.Value;
			return go;
		}

		// A game component with its serialized fields as Unity's deserializer leaves them: no null string, list,
		// array, event or [Serializable] class (UIToggleButtonEvent, for one, invokes its events unchecked).
		public static T Add<T>(GameObject go) where T : Component
		{
			var c = go.AddComponent<T>();
			FillSerialized(c, 0);
			return c;
		}

		static readonly Assembly engine = typeof(UnityEngine.Object).Assembly;

		static void FillSerialized(object obj, int depth)
		{
			// The depth limit stops recursion through classes that hold their own type.
			if (obj == null || depth > 7) return;
			for (var t = obj.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				// Fields declared in Unity's own types are left as Unity sets them.
				if (t.Assembly == engine) break;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// As with Unity: NonSerialized and readonly fields are skipped, and private
					// ones count only with SerializeField.
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					var ft = f.FieldType;
					var v = f.GetValue(obj);
					if (ft == typeof(string)) { if (v == null) f.SetValue(obj, string.Empty); continue; }
					// Only one-dimensional arrays of serializable elements; a null one becomes
					// empty, a filled one has its class elements filled in turn.
					if (ft.IsArray && ft.GetArrayRank() == 1 && IsSerializableElement(ft.GetElementType()))
					{
						if (v == null) f.SetValue(obj, Array.CreateInstance(ft.GetElementType(), 0));
						else foreach (var e in (Array)v) if (e != null && IsSerializableClass(e.GetType())) FillSerialized(e, depth + 1);
						continue;
					}
					if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableElement(ft.GetGenericArguments()[0]))
					{
						// List fields get an empty list; their items are not walked.
						if (v == null) f.SetValue(obj, Activator.CreateInstance(ft));
						continue;
					}
					if (IsSerializableClass(ft))
					{
						if (v == null)
						{
							// A parameterless constructor, private too, runs when there is one;
							// otherwise the object is made without any constructor or field
							// initializer running.
							v = ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
								? Activator.CreateInstance(ft, true) : RuntimeHelpers.GetUninitializedObject(ft);
							f.SetValue(obj, v);
						}
						// Unity's own serializable classes are created but not walked.
						if (ft.Assembly != engine) FillSerialized(v, depth + 1);
					}
				}
			}
		}

		static bool IsSerializableClass(Type t)
		{
			// Unity objects stay null references, as Unity leaves them, and delegates are not
			// serialized.
			if (!t.IsClass || t.IsAbstract || typeof(UnityEngine.Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t == typeof(string) || t.IsArray || t.ContainsGenericParameters) return false;
			// UnityEvent types count even without the Serializable attribute.
			return t.IsDefined(typeof(SerializableAttribute), false) || typeof(UnityEventBase).IsAssignableFrom(t);
		}

		static bool IsSerializableElement(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(UnityEngine.Object).IsAssignableFrom(t) || IsSerializableClass(t);
		}
	}
}
