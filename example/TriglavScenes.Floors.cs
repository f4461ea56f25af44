// The floor scenes (loaded additively into System by FloorController) and the stage objects they are made of.
// Units are pixels; y grows upwards. floor01 holds one of everything; the other floors a StageRoot and entries.
using UnityEngine;
using Pathfinding;

namespace SyvoNo.Triglav.Example
{
	public static partial class TriglavScenes
	{
		// Where floor01's things stand (the tests walk and tap there).
		public static readonly Vector2 Floor01Entry0 = new Vector2(0f, 0f), Floor01Entry1 = new Vector2(0f, -200f);
		public static readonly Vector2 Floor01Enemy = new Vector2(0f, 320f), Floor01TreasuryBox = new Vector2(-160f, 0f);
		public static readonly Vector2 Floor01Shopper = new Vector2(160f, 120f), Floor01Storage = new Vector2(-160f, 120f);
		public static readonly Vector2 Floor01Jump = new Vector2(0f, -380f);
		public const float Floor01HalfSize = 480f;

		public static void BuildFloor(string floorName)
		{
			if (floorName == "floor01") BuildFloor01();
			else BuildMinimalFloor(floorName);
		}

		// A StageRoot with two entries (0 at the centre, 1 below it), the surrounding walls and a jump back to floor01.
		public static StageRoot BuildMinimalFloor(string floorName)
		{
			var stage = MakeStageRoot(floorName);
			MakePlayerEntry(stage, new Vector2(0f, 0f), CharacterAnimationController.DirectionState.Down);
			MakePlayerEntry(stage, new Vector2(0f, -200f), CharacterAnimationController.DirectionState.Up);
			MakeWalls(stage.gameObject, Floor01HalfSize);
			MakeFloorJump(stage.gameObject, Floor01Jump, new Vector2(120f, 24f), "floor01", 1);
			return stage;
		}

		// floor01: two entries, walls, an enemy, a treasure box, a shop, a storage, and the jump to floor02.
		public static StageRoot BuildFloor01()
		{
			var stage = MakeStageRoot("floor01");
			var root = stage.gameObject;
			MakePlayerEntry(stage, Floor01Entry0, CharacterAnimationController.DirectionState.Down);
			MakePlayerEntry(stage, Floor01Entry1, CharacterAnimationController.DirectionState.Up);
			MakeWalls(root, Floor01HalfSize);
			MakeEnemy(root, "Slime", Floor01Enemy);
			MakeTreasuryBox(root, "x01_150", Floor01TreasuryBox);
			MakeShopper(root, Floor01Shopper, new ShopRequestDataSet
			{
				rankL = 1, rankH = 1, randomItemCount = 3,
				itemTypes = ItemType.Potion | ItemType.Puppet | ItemType.Helm | ItemType.Ring | ItemType.Armor | ItemType.Gloves
					| ItemType.Boots | ItemType.Sword | ItemType.Axe | ItemType.Dagger | ItemType.Shield | ItemType.Mantle,
			});
			MakeStorage(root, Floor01Storage);
			MakeFloorJump(root, Floor01Jump, new Vector2(120f, 24f), "floor02", 0);
			return stage;
		}

		// The root of a floor scene: StageRoot with the floor's drop lists and a tray for markers.
		public static StageRoot MakeStageRoot(string floorName)
		{
			var go = new GameObject(floorName);
			go.SetActive(false);   // Awake after the fields are in (as in a loaded scene), also when made at run time
			var stage = Add<StageRoot>(go);
			stage.itemDropper = MakeItemDropper("mob", 50f);
			stage.markerTray = Child(go, "MarkerTray").transform;
			go.SetActive(true);
			return stage;
		}

		// PlayerEntry children count in order: the n-th made is entry n.
		public static PlayerEntry MakePlayerEntry(StageRoot stage, Vector2 position, CharacterAnimationController.DirectionState direction)
		{
			int index = stage.GetComponentsInChildren<PlayerEntry>(true).Length;
			var entry = Add<PlayerEntry>(Child(stage.gameObject, "PlayerEntry" + index, position));
			entry.direction = direction;
			return entry;
		}

		public static GameObject MakeWall(GameObject parent, string name, Vector2 center, Vector2 size)
		{
			var go = Child(parent, name, center);
			go.layer = LayerMask.NameToLayer("Wall");
			go.AddComponent<BoxCollider2D>().size = size;
			return go;
		}

		public static void MakeWalls(GameObject parent, float halfSize)
		{
			const float t = 20f;
			MakeWall(parent, "WallTop", new Vector2(0f, halfSize), new Vector2(halfSize * 2f + t, t));
			MakeWall(parent, "WallBottom", new Vector2(0f, -halfSize), new Vector2(halfSize * 2f + t, t));
			MakeWall(parent, "WallLeft", new Vector2(-halfSize, 0f), new Vector2(t, halfSize * 2f + t));
			MakeWall(parent, "WallRight", new Vector2(halfSize, 0f), new Vector2(t, halfSize * 2f + t));
		}

		// An enemy: tagged "Enemy" on the Character layer, with its stats, animations (Idle, Move, Attack with the key
		// frame), Seeker and AIPath; a boss gets the boss drop list through CustomItemDropperForBoss.
		public static EnemyController MakeEnemy(GameObject parent, string name, Vector2 position, bool isBoss = false)
		{
			var go = Child(parent, name, position);
			go.SetActive(false);   // Awake after the fields are in (as in a loaded scene), also when made at run time
			go.tag = "Enemy";
			go.layer = LayerMask.NameToLayer("Character");
			var enemy = Add<EnemyController>(go);
			enemy.isBoss = isBoss;
			var s = enemy.stats;
			s.dispName = name;
			s.dispName_jp = name;
			s.damage_low_init = 2f; s.damage_high_init = 4f; s.defense_init = 1f; s.dexterity_init = 5f;
			s.vitality_init = isBoss ? 120f : 30f; s.attackTime_init = 30f; s.attackDistance_init = 30f; s.speed_init = 2f;
			s.viewRadius_init = 150f; s.territoryRadius_init = 400f; s.experience_init = isBoss ? 100 : 10;
			AddAnimations(go, CharacterAnimationController.State.Idle, CharacterAnimationController.State.Move, CharacterAnimationController.State.Attack);
			Add<Seeker>(go);
			Add<AIPath>(go);
			go.AddComponent<CircleCollider2D>().radius = 10f;
			if (isBoss)
			{
				var dropper = Add<CustomItemDropperForBoss>(go);
				dropper.itemDropper = MakeItemDropper("boss");
				dropper.fixedItemID = "sword01_900";   // until its flag pattern matches
			}
			go.SetActive(true);
			return enemy;
		}

		public static TreasuryBoxController MakeTreasuryBox(GameObject parent, string itemID, Vector2 position)
		{
			var go = Child(parent, "TreasuryBox", position);
			SetupTreasuryBox(go, itemID);
			return go.GetComponent<TreasuryBoxController>();
		}

		// An NPC: tagged "NPC" on the Character layer, so a tap selects it and the player walks up to it.
		static GameObject MakeNPC(GameObject parent, string name, Vector2 position)
		{
			var go = Child(parent, name, position);
			go.tag = "NPC";
			go.layer = LayerMask.NameToLayer("Character");
			go.AddComponent<SpriteRenderer>().sprite = BlankSprite(name, 24, 32);
			go.AddComponent<CircleCollider2D>().radius = 10f;
			return go;
		}

		public static ShopperController MakeShopper(GameObject parent, Vector2 position, ShopRequestDataSet request)
		{
			var shopper = Add<ShopperController>(MakeNPC(parent, "Shopper", position));
			shopper.shopParams = request;
			return shopper;
		}

		public static StorageController MakeStorage(GameObject parent, Vector2 position)
		{
			return Add<StorageController>(MakeNPC(parent, "Storage", position));
		}

		// A trigger that takes the player to floorName at entryIndex.
		public static FloorJump MakeFloorJump(GameObject parent, Vector2 position, Vector2 size, string floorName, int entryIndex)
		{
			var go = Child(parent, "FloorJump_" + floorName, position);
			var box = go.AddComponent<BoxCollider2D>();
			box.size = size;
			box.isTrigger = true;
			var jump = Add<FloorJump>(go);
			jump.floorName = floorName;
			jump.entryIndex = entryIndex;
			jump.targetTags = new[] { PlayerController.playerTag };
			return jump;
		}
	}
}
