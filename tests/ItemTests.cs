// Items: the item table, the inventory, item info, treasure boxes, shop, storage and drops, run in the System scene
// that the example's builders make, with a character saved through Gatekeeper and loaded as the Load scene does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyvoNo.Triglav.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SyvoNo.Triglav.Tests
{
	/// <summary>
	/// Item tests built on GameTest, so each one starts from cleared statics and its own prefs
	/// folder, and the tests run one at a time. Each test boots a saved character into the System
	/// scene through Boot, drives the game with Driver taps and holds and StandIn frames, and reads
	/// the inventory back through Slot, Ids and Equips. Trade and WalkTo open panels the way a
	/// player would.
	/// </summary>
	public class ItemTests : GameTest
	{
		/// <summary>
		/// The one character id Boot saves and loads under; the floor-change tests read the saved
		/// data back by it.
		/// </summary>
		const string Id = "c_items";

		// Saves a character holding these items (null: the class's starting set) and loads the System scene with it.
		PlayerController Boot(Universe.PlayerClass playerClass, string[] items = null, bool[] equips = null, bool[] locks = null)
		{
			// With items left null the constructor's arrays are kept, and the tests rely on them
			// as the class's starting set, e.g. Sword's first five slots in
			// Job_Inventory_SlotsEquipTapsAndSave.
			var data = new CharacterSaveData(Application.version, Id, "Tess", playerClass);
			// The loop runs over every save slot, not just the given items, so a short list still
			// clears the rest. With items {"a","b"} and equips {true}, slot 0 is equipped, slot 1
			// is not, and slots 2 on are empty, unequipped and unlocked.
			if (items != null)
				for (int i = 0; i < data.items.Length; i++)
				{
					data.items[i] = i < items.Length ? items[i] : string.Empty;
					// A missing or shorter equips or locks array reads as false for the slots it
					// doesn't reach.
					data.equips[i] = equips != null && i < equips.Length && equips[i];
					data.locks[i] = locks != null && i < locks.Length && locks[i];
				}
			// Saving and then loading puts the character through the same read path a real save
			// takes, rather than handing the scene the object built above.
			Gatekeeper.saveCharacterData(data);
			// Must be set before the System scene loads, since the scene starts from this save
			// data.
			Universe.currentCharacterSaveData = Gatekeeper.loadCharacterData(Id);
			StandIn.LoadScene(TriglavScenes.System);
			// PlayerController.instance is only read after this wait returns, so the player exists
			// when it is handed back.
			Driver.WaitForField();
			return PlayerController.instance;
		}

		/// <summary>
		/// Every helper below assumes twelve inventory slots, indexed 0 to 11.
		/// </summary>
		static ItemController Slot(int i) { return UIInventoryController.getSlot(i); }

		/// <summary>
		/// A null itemID becomes an empty string, so the array compares equal to a loaded save,
		/// whose empty entries the tests also map to empty strings.
		/// </summary>
		static string[] Ids() { return Enumerable.Range(0, 12).Select(i => Slot(i).itemID ?? string.Empty).ToArray(); }

		static bool[] Equips() { return Enumerable.Range(0, 12).Select(i => Slot(i).isEquip).ToArray(); }

		// Taps the stage toward the point, 150 at most at a time (within the screen, which is narrower than
		// example/Program.cs's 250), until the
		// condition holds.
		static void WalkTo(Vector2 at, Func<bool> until, string what)
		{
			// At most eight rounds, and it stops as soon as the condition holds, so a walk that is
			// already done taps nothing.
			for (int i = 0; i < 8 && !until(); i++)
			{
				// The position is read again each round, so the next tap starts from wherever the
				// last walk stopped short.
				Vector2 from = PlayerController.instance.transform.position;
				// ClampMagnitude keeps the direction and cuts the step to 150. A target 400 away
				// is tapped 150 ahead, and only the last step reaches it.
				Driver.TapStage(from + Vector2.ClampMagnitude(at - from, 150f));
				// Each round waits up to three seconds of frames: 3 divided by the seconds per
				// frame. At a 1/60 frame time that would be 180 frames.
				StandIn.RunUntil(until, (int)(3f / StandIn.frameTime));
			}
			// Fails with the given message if eight rounds were not enough.
			Assert.True(until(), what);
		}

		static string[] DropList(string name)
		{
			// The file is trimmed so a trailing line break adds no empty entry. Lines are split on
			// "\r\n" only, so the file must use those breaks to give one id per line.
			return File.ReadAllText(Path.Combine(TriglavScenes.dataDir, "DropList", name + ".txt")).Trim().Split(new[] { "\r\n" }, StringSplitOptions.None);
		}

		// ---- jobs

		[Fact]
		public void Job_ItemLiblary_LoadsTablesIconsAndClassStats()
		{
			// The item tables are shared by all classes, so one boot is enough to check every
			// class's variants below.
			Boot(Universe.PlayerClass.Axe);
			var lib = ItemLiblary.instance;
			Assert.True(ItemLiblary.initialized);
			// Every id a class can start with or an enemy can drop must be in the table, and every
			// class's icon for it must be loaded.
			foreach (var id in SwordMasterInitial.items.Concat(AxeMasterInitial.items).Concat(DaggerMasterInitial.items).Concat(DropList("mob")).Concat(DropList("boss")))
			{
				Assert.True(lib.items.ContainsKey(id), id);
				foreach (Universe.PlayerClass pc in Enum.GetValues(typeof(Universe.PlayerClass)))
					Assert.True(ItemLiblary.pictures.ContainsKey(lib.items[id].getItemStats(pc).iconName), id);
			}
			// the class's own variant where the table has no common one
			Assert.Equal(new[] { 2f, 3f, 1f }, new[] { Universe.PlayerClass.Sword, Universe.PlayerClass.Axe, Universe.PlayerClass.Dagger }
				.Select(pc => lib.items["helm01_100"].getItemStats(pc).defense).ToArray());
			// the shop table writes its prices into the items; icon groups share a base item
			var nostrum = lib.items["x01_150"].getItemStats(Universe.PlayerClass.Axe);
			// The tuple checks both values at once. 10 × 2 = 20 is the price the shop lists for
			// Nostrum in the shop tests.
			Assert.Equal((10, 2), (nostrum.sellPrice, nostrum.priceMultiplier));
			Assert.Equal("sword01_100", lib.items["sword01_900"].common.baseItemID);
			Assert.Equal("ring01_100", lib.items["ring01_101"].common.baseItemID);
			// Slot 3's sell price equals the Nostrum sellPrice checked above.
			Assert.Equal(10, UIInventoryController.getSellPrice(3));
		}

		[Fact]
		public void Job_Inventory_SlotsEquipTapsAndSave()
		{
			// Sword's starting set is sword, shield, armor, Nostrum and puppet, with the sword,
			// shield and armor equipped.
			var player = Boot(Universe.PlayerClass.Sword);
			Assert.Equal(new[] { "sword01_100", "shield01_100", "armor01_100", "x01_150", "puppet01_100" }, Ids().Take(5));
			Assert.Equal("armor01_100", Slot(2).iconImage.sprite.name);
			Assert.Equal("empty", Slot(5).iconImage.sprite.name);
			Assert.True(Slot(2).isEquip && Slot(2).equipImage.gameObject.activeSelf);
			// Takes the shield's 2 and the armor's 3 off the total. Once the armor is off, the
			// total must come back as base + 2.
			float baseDefense = player.stats.defense.mathTotal() - 2f - 3f;   // shield + armor

			Assert.True(Driver.Tap(Slot(2)));   // take the armor off
			Assert.False(Slot(2).isEquip);
			Assert.False(Slot(2).equipImage.gameObject.activeSelf);
			Assert.Equal(baseDefense + 2f, player.stats.defense.mathTotal());
			// getEquipCount counts equipped slots of one item type, so it drops to zero once the
			// only armor comes off.
			Assert.Equal(0, UIInventoryController.instance.getEquipCount(ItemType.Armor));

			// the floor's jump saves the inventory
			WalkTo(TriglavScenes.Floor01Jump, () => FloorController.currentFloorName == "floor02" && !FloorController.isLoading, "the jump to floor02");
			var saved = Gatekeeper.loadCharacterData(Id);
			// The whole save must match the live slots, empties included.
			Assert.Equal(Ids(), saved.items.Select(s => s ?? string.Empty).ToArray());
			// Only the sword and shield stay equipped. The Nostrum and the puppet were never
			// equipped.
			Assert.Equal(new[] { true, true, false, false, false }, saved.equips.Take(5));
		}

		[Fact]
		public void Job_ItemInfo_HoldingASlotOpensItsPanel()
		{
			Boot(Universe.PlayerClass.Sword);
			var info = UIItemInfoPanelController.instance;
			Assert.False(info.isOpen);
			// A one-second hold, then two frames for the panel to open.
			Driver.Hold(Slot(0).gameObject, 1f);
			StandIn.Run(2);
			Assert.True(info.isOpen);
			// The owner and slot index tell the panel the request came from inventory slot 0.
			Assert.Equal(ItemInfoRequestOwer.UIInventoryPanel, info.owner);
			Assert.Equal(0, info.slotIndex);
			Assert.Equal("Short Sword", info.nameText.text);
			Assert.Contains("Damage 3 - 6", info.statsText.text);
			// The get button is hidden for an inventory slot. It is only shown for a treasure
			// box's item.
			Assert.False(info.getButton.gameObject.activeSelf);
			Assert.True(Slot(0).isEquip);   // a hold is no tap
		}

		[Fact]
		public void Job_TreasureBox_WalkingUpOpensItAndGetPutsTheItemInASlot()
		{
			Boot(Universe.PlayerClass.Sword);
			var view = UITreasuryBoxViewController.instance;
			// The scene must hold exactly one active box, or Single throws.
			var box = Driver.FindAll<TreasuryBoxController>().Single(b => b.gameObject.activeInHierarchy);
			WalkTo(box.transform.position, () => view.isOpen, "the treasure view");
			Assert.True(box.isOpened);
			Assert.Same(box, view.treasuryBox);
			// The view's icon sprite is named after the boxed item's id.
			Assert.Equal("x01_150", view.icon.sprite.name);

			Assert.True(Driver.Tap(view.icon));
			var info = UIItemInfoPanelController.instance;
			Assert.True(info.isOpen);
			Assert.Equal(ItemInfoRequestOwer.TreasuryBox, info.owner);
			Assert.Equal("Nostrum", info.nameText.text);
			// The get button shows and can be pressed while the inventory still has an empty slot.
			Assert.True(info.getButton.gameObject.activeSelf && info.getButton.interactable);

			Assert.True(Driver.Tap(info.getButton));
			StandIn.Run(2);
			// The item goes into the first empty slot: 5, after the five starting items.
			Assert.Equal("x01_150", Slot(5).itemID);
			// Two Nostrums now: the starting one in slot 3 and the new one in slot 5.
			Assert.Equal(2, UIInventoryController.checkItemByName("Nostrum"));
			Assert.False(info.isOpen);
			Assert.False(view.isOpen);
			// Unity's == null is true for a destroyed object, so this shows the box was destroyed
			// once the item was taken.
			Assert.True(box == null);
		}

		[Fact]
		public void Job_ShopAndStorage_WalkingUpOpensThemWithTheirGoods()
		{
			Boot(Universe.PlayerClass.Sword);
			// The storage is saved before the walk, so the panel finds these items when it opens.
			// The listed order below differs from this saved order.
			Gatekeeper.saveStorageItems(new[] { "ring01_101", "x01_153", "helm01_100" }.Select(id => new StorageDataSet(id)).ToList());
			var shop = UIShopPanelController.instance;
			WalkTo(TriglavScenes.Floor01Shopper, () => shop.isOpen, "the shop");
			Assert.Same(Driver.Find<ShopperController>("Shopper"), shop.shopper);
			// Each row's texts: [0] is the name and [1] the price.
			var rows = shop.listContent.Cast<Transform>().Select(t => t.GetComponentsInChildren<Text>()).ToList();
			Assert.Equal(6, rows.Count);   // rank 1's three necessary goods and three random ones
			// Where keeps list order, so this also checks that the three necessary goods appear in
			// this relative order.
			Assert.Equal(new[] { "Nostrum", "Nectar", "Puppet" }, rows.Select(r => r[0].text).Where(n => n == "Nostrum" || n == "Nectar" || n == "Puppet"));
			Assert.Equal("20", rows.Single(r => r[0].text == "Nostrum")[1].text);
			// Every good offered on floor 01 is of rank 1.
			Assert.All(shop.shopItems, s => Assert.Equal(1, s.rank));
			Driver.Tap(Slot(3));   // no potion is drunk in the shop
			// Neither in use nor toggled on: the tap changed nothing.
			Assert.False(Slot(3).isUse || Slot(3).GetComponent<Toggle>().isOn);
			Assert.True(Driver.Tap(shop.GetComponentsInChildren<Button>().Single(b => b.name == "CloseButton")));
			Assert.False(shop.isOpen);

			var storage = UIStoragePanelController.instance;
			WalkTo(TriglavScenes.Floor01Storage, () => storage.isOpen, "the storage");
			// The storage holds 15 items, the limit Rule_TradesRefused fills.
			Assert.Equal(15, storage.slotCount);
			Assert.Equal(new[] { "Elixir", "Leather Helm", "Ring of Strength" },
				storage.listContent.Cast<Transform>().Select(t => t.GetComponentInChildren<Text>().text));
		}

		[Fact]
		public void Job_Drops_ADyingEnemyLeavesABoxFromItsList()
		{
			Boot(Universe.PlayerClass.Sword);
			var enemy = Driver.FindAll<EnemyController>().Single();
			// A weight of 100 makes the roll always give an item, so a box is sure to appear.
			enemy.gameObject.AddComponent<CustomItemDropperForMob>().itemDropper = TriglavScenes.MakeItemDropper("mob", 100f);
			enemy.doDead(true);
			StandIn.Run(1);
			// The box is matched by position alone, so it must be the one placed where the enemy
			// died.
			var box = Driver.FindAll<TreasuryBoxController>().Single(b => (Vector2)b.transform.position == (Vector2)enemy.transform.position);
			Assert.Contains(box.itemID, DropList("mob"));
			// The box is placed under the enemy's parent, so it stays in the same part of the
			// stage.
			Assert.Same(enemy.transform.parent, box.transform.parent);
		}

		// ---- the rules under the jobs

		static string Marks(bool[] flags, int n) { return new string(flags.Take(n).Select(b => b ? '1' : '0').ToArray()); }

		/// <summary>
		/// Turns "10" into {true, false}. Marks does the reverse for the first n flags.
		/// </summary>
		static bool[] Flags(string marks) { return marks.Select(c => c == '1').ToArray(); }

		// A tap on an item equips it within the class's limit; a conflicting piece is swapped out unless it is locked;
		// a category that can't swap (rings) or that the class can't wear (an Axe master's sword) refuses.
		[Theory]
		[InlineData(Universe.PlayerClass.Sword, "sword01_100,sword01_900", "10", "00", 1, "01", ItemType.Sword, 1)]
		[InlineData(Universe.PlayerClass.Sword, "sword01_100,sword01_900", "10", "10", 1, "10", ItemType.Sword, 1)]
		[InlineData(Universe.PlayerClass.Axe, "axe01_100,sword01_100", "10", "00", 1, "10", ItemType.Sword, 0)]
		[InlineData(Universe.PlayerClass.Dagger, "ring01_100,ring01_101,ring01_100", "110", "000", 2, "110", ItemType.Ring, 2)]
		public void Rule_EquipLimitsAndConflictSwap(Universe.PlayerClass pc, string items, string equips, string locks, int tap, string expected, ItemType category, int count)
		{
			var ids = items.Split(',');
			// Example from the first data row: two swords, the first equipped and none locked. A
			// tap on slot 1 swaps the first off ("01"), as Sword's limit is one. In the last row
			// two rings are on, and a third tap changes nothing, as rings don't swap.
			Boot(pc, ids, Flags(equips), Flags(locks));
			Driver.Tap(Slot(tap));
			// One frame lets the swap settle before the equip marks are read.
			StandIn.Run(1);
			Assert.Equal(expected, Marks(Equips(), ids.Length));
			Assert.Equal(count, UIInventoryController.instance.getEquipCount(category));
			// The equip icons must follow the equip flags slot by slot.
			Assert.Equal(expected.Select(c => c == '1'), Enumerable.Range(0, ids.Length).Select(i => Slot(i).equipImage.gameObject.activeSelf));
		}

		[Fact]
		public void Rule_LockedSlotsIgnoreTaps()
		{
			// Both slots are locked, the armor equipped and the helm not, so a tap would otherwise
			// take one off and put one on.
			var player = Boot(Universe.PlayerClass.Sword, new[] { "armor01_100", "helm01_100" }, new[] { true, false }, new[] { true, true });
			float defense = player.stats.defense.mathTotal();
			Driver.Tap(Slot(0));
			Driver.Tap(Slot(1));
			StandIn.Run(1);
			Assert.Equal("10", Marks(Equips(), 2));
			// Unchanged defense shows neither tap reached the stats.
			Assert.Equal(defense, player.stats.defense.mathTotal());
			Assert.True(Slot(0).isLock && Slot(0).lockedImage.gameObject.activeSelf);
		}

		// A consumable is used on the tap, counted in the records, kept out of the save while in use, and gone when
		// its duration ends (at once for none).
		[Theory]
		[InlineData("x01_150", 0f, "usePotion,useNostrum")]
		[InlineData("x01_145", 0f, "usePoison")]
		[InlineData("x01_122", 0f, "bananaEat")]
		[InlineData("puppet01_100", 0f, "usePuppet")]
		[InlineData("x01_155", 30f, "usePotion,useGiogan")]
		public void Rule_ConsumableUsedThenConsumedAndRecorded(string itemID, float duration, string records)
		{
			// A Dagger with its dagger equipped in slot 0 and the consumable in slot 1.
			var player = Boot(Universe.PlayerClass.Dagger, new[] { "dagger01_100", itemID }, new[] { true, false });
			float strength = player.stats.strength.mathTotal();
			if (itemID == "x01_122") Slot(1).load(itemID, false, false);   // a Freshy isn't reloaded from the save
			Driver.Tap(Slot(1));
			// Three frames for the use to take effect.
			StandIn.Run(3);
			if (duration > 0f)
			{
				// A timed item stays in its slot, marked in use, while it lasts.
				Assert.True(Slot(1).isUse && Slot(1).useImage.gameObject.activeSelf);
				Assert.Equal(strength + 3f, player.stats.strength.mathTotal());
				// While in use the slot saves as empty, so a reload doesn't bring the item back.
				Assert.Equal(string.Empty, player.getUpdatedSaveData().items[1]);
				// Running the duration out ends the effect and empties the slot.
				StandIn.RunSeconds(duration);
			}
			Assert.True(string.IsNullOrEmpty(Slot(1).itemID), "consumed");
			Assert.Equal(strength, player.stats.strength.mathTotal());
			var rec = PlayerController.getRecord();
			// && binds tighter than ||, so this picks long fields named use… plus bananaEat
			// whatever its type. Each one must be 1 if listed in records, else 0.
			foreach (var f in typeof(CharacterRecordData).GetFields().Where(f => f.FieldType == typeof(long) && f.Name.StartsWith("use") || f.Name == "bananaEat"))
				Assert.True((long)f.GetValue(rec) == (records.Split(',').Contains(f.Name) ? 1L : 0L), f.Name);
		}

		[Fact]
		public void Rule_NosaveItemsAreNotReloaded()
		{
			Boot(Universe.PlayerClass.Sword, new[] { "x01_122", "sword01_100", "x01_123", "key01_100" }, new[] { false, true });
			// x01_122 and x01_123 come back empty. The sword and key stay in their slots.
			Assert.Equal(new[] { "", "sword01_100", "", "key01_100" }, Ids().Take(4));
			// Equip flags given for the first two slots still load for the sword.
			Assert.True(Slot(1).isEquip);
		}

		// removeItems by name: the first only, or every one; an equipped one is taken off first.
		[Theory]
		[InlineData(false, ",,x01_150,x01_150")]
		[InlineData(true, ",,,")]
		public void Rule_RemoveItemByName(bool multiple, string expected)
		{
			// Nostrum in slots 0, 2 and 3 and the equipped sword in slot 1.
			var player = Boot(Universe.PlayerClass.Sword, new[] { "x01_150", "sword01_100", "x01_150", "x01_150" }, new[] { false, true });
			// The high end of damage includes the sword's 6, from its "Damage 3 - 6".
			float damage = player.stats.damage.mathTotalHigh();
			Assert.True(UIInventoryController.removeItems(new[] {
				new ItemRemoveDataSet { itemName = "Nostrum", isMultiple = multiple }, new ItemRemoveDataSet { itemName = "ShortSword" } }));
			Assert.Equal(expected.Split(','), Ids().Take(4));
			Assert.Equal(0, UIInventoryController.instance.getEquipCount(ItemType.Sword));
			// The sword is taken off before it goes, so its 6 leaves the high damage.
			Assert.Equal(damage - 6f, player.stats.damage.mathTotalHigh());
			// Once the sword is gone, the call returns false.
			Assert.False(UIInventoryController.removeItems(new[] { new ItemRemoveDataSet { itemName = "ShortSword" } }));
		}

		static ItemCheckDataSet[] Checks(string spec)
		{
			// Null stays null (no condition given). "" gives an empty array through
			// RemoveEmptyEntries. A trailing + means possession and - means absence, e.g.
			// "Elixir-" gives itemName Elixir with isPossession false.
			return spec == null ? null : spec.Split(',', StringSplitOptions.RemoveEmptyEntries)
				.Select(s => new ItemCheckDataSet { itemName = s.TrimEnd('+', '-'), isPossession = s.EndsWith("+") }).ToArray();
		}

		// The rows of an open shop or storage list, once the rows it replaced are gone.
		static GameObject[] Rows(Transform list)
		{
			// Unity destroys objects at the end of the frame, so one frame must pass before the
			// replaced rows leave the list.
			StandIn.Run(1);
			return list.Cast<Transform>().Select(t => t.gameObject).ToArray();
		}

		// Opens the item info as a player would (a tap on a shop or storage row, a hold on an inventory slot) and
		// taps its trade button; the info panel as the tap left it.
		static UIItemInfoPanelController Trade(GameObject rowOrSlot, string expectedAction = null)
		{
			var info = UIItemInfoPanelController.instance;
			// A shop or storage row has no ItemController and opens on a tap. An inventory slot
			// needs a hold and two frames.
			if (rowOrSlot.GetComponent<ItemController>() == null) Assert.True(Driver.Tap(rowOrSlot));
			else { Driver.Hold(rowOrSlot, 1f); StandIn.Run(2); }
			// The trade button must show before it is tapped.
			Assert.True(info.isOpen && info.tradeButton.gameObject.activeSelf);
			if (expectedAction != null) Assert.Equal(expectedAction, info.tradeButton.GetComponentInChildren<Text>().text);
			// The returned panel lets callers check isOpen: a trade that goes through closes it,
			// and a refused one leaves it open.
			Driver.Tap(info.tradeButton);
			return info;
		}

		[Fact]
		public void Job_Shop_BuyingAGoodPaysItsPriceAndTakesItOffTheList()
		{
			var player = Boot(Universe.PlayerClass.Sword);
			// 100 gold buys the 20 Nostrum and then the 60 Puppet.
			player.stats.gold.write(100);
			var shop = UIShopPanelController.instance;
			WalkTo(TriglavScenes.Floor01Shopper, () => shop.isOpen, "the shop");
			var nostrum = Rows(shop.listContent).Single(r => r.GetComponentInChildren<Text>().text == "Nostrum");
			var info = Trade(nostrum, "Buy 20");
			Assert.Equal((ItemInfoRequestOwer.UIShopPanel, true), (info.owner, info.isPanelItem));
			Assert.False(info.isOpen);
			// 100 - 20 = 80.
			Assert.Equal(80, player.stats.gold.read());
			Assert.Equal("x01_150", Slot(5).itemID);
			// The bought good leaves the list: six rows become five.
			Assert.Equal(5, Rows(shop.listContent).Length);
			Assert.DoesNotContain(shop.shopItems, s => s.itemID == "x01_150");

			shop.shopper.isInfinitySupply = true;   // an endless supply keeps the good on the list
			Trade(Rows(shop.listContent).Single(r => r.GetComponentInChildren<Text>().text == "Puppet"), "Buy 60");
			// 80 - 60 = 20.
			Assert.Equal(20, player.stats.gold.read());
			Assert.Equal("puppet01_100", Slot(6).itemID);
			Assert.Equal(5, Rows(shop.listContent).Length);
			// Two purchases for 20 + 60 = 80 gold.
			Assert.Equal((2, 80L), (PlayerController.getRecord().buyItems, PlayerController.getRecord().totalBuyGold));
		}

		[Fact]
		public void Job_Shop_SellingASlotGivesItsSellPrice_SavedOnTheFloorChange()
		{
			var player = Boot(Universe.PlayerClass.Sword);
			var shop = UIShopPanelController.instance;
			WalkTo(TriglavScenes.Floor01Shopper, () => shop.isOpen, "the shop");
			// Slot 3 holds the Nostrum, which sells for 10.
			var info = Trade(Slot(3).gameObject, "Sell 10");
			Assert.Equal((ItemInfoRequestOwer.UIShopPanel, false, 3), (info.owner, info.isPanelItem, info.slotIndex));
			Assert.False(info.isOpen);
			Trade(Slot(2).gameObject, "Sell 30");   // the equipped armor comes off as it goes
			Assert.Equal(new[] { "sword01_100", "shield01_100", "", "", "puppet01_100" }, Ids().Take(5));
			Assert.Equal(0, UIInventoryController.instance.getEquipCount(ItemType.Armor));
			// 10 + 30 = 40. The character starts with no gold, as Rule_TradesRefused's first
			// failed buy also shows.
			Assert.Equal(40, player.stats.gold.read());
			Assert.Equal((2, 40L), (PlayerController.getRecord().sellItems, PlayerController.getRecord().totalSellGold));

			// The shop panel is closed before walking on to the jump.
			Assert.True(Driver.Tap(shop.GetComponentsInChildren<Button>().Single(b => b.name == "CloseButton")));
			WalkTo(TriglavScenes.Floor01Jump, () => FloorController.currentFloorName == "floor02" && !FloorController.isLoading, "the jump to floor02");
			var saved = Gatekeeper.loadCharacterData(Id);
			// The floor change saves the gold and the sale records along with the items.
			Assert.Equal((40L, 2, 40L), (saved.gold, saved.records.sellItems, saved.records.totalSellGold));
			Assert.Equal(Ids(), saved.items.Select(i => i ?? string.Empty).ToArray());
		}

		[Fact]
		public void Job_Storage_PuttingSlotsIn_SavedForEveryCharacter()
		{
			Boot(Universe.PlayerClass.Sword);
			Gatekeeper.saveStorageItems(new List<StorageDataSet> { new StorageDataSet("helm01_100") });
			var storage = UIStoragePanelController.instance;
			WalkTo(TriglavScenes.Floor01Storage, () => storage.isOpen, "the storage");
			// Slot 0 holds the equipped sword.
			var info = Trade(Slot(0).gameObject, "Put in");
			Assert.Equal((ItemInfoRequestOwer.UIStoragePanel, false), (info.owner, info.isPanelItem));
			Trade(Slot(2).gameObject, "Put in");
			// Both slots put in are emptied, and the shield between them stays.
			Assert.Equal(new[] { "", "shield01_100", "" }, Ids().Take(3));
			Assert.Equal(new[] { "Leather Helm", "Leather Armor", "Short Sword" }, Rows(storage.listContent).Select(r => r.GetComponentInChildren<Text>().text));
			var saved = new List<StorageDataSet>();
			Gatekeeper.loadStorageItems(saved);
			// Sorted before comparing, so only the contents of the save are checked, not its
			// order.
			Assert.Equal(new[] { "armor01_100", "helm01_100", "sword01_100" }, saved.Select(s => s.itemID).OrderBy(i => i));
		}

		[Fact]
		public void Job_Storage_TakingKeptItemsOutIntoEmptySlots()
		{
			Boot(Universe.PlayerClass.Dagger);
			Gatekeeper.saveStorageItems(new[] { "ring01_101", "x01_153", "helm01_100" }.Select(id => new StorageDataSet(id)).ToList());
			var storage = UIStoragePanelController.instance;
			WalkTo(TriglavScenes.Floor01Storage, () => storage.isOpen, "the storage");
			// Rows re-reads the list each time, so after the Elixir leaves, index 1 of the new
			// list is Ring of Strength.
			var info = Trade(Rows(storage.listContent)[0], "Take out");   // Elixir
			Assert.Equal((ItemInfoRequestOwer.UIStoragePanel, true, 0), (info.owner, info.isPanelItem, info.slotIndex));
			Trade(Rows(storage.listContent)[1], "Take out");   // Ring of Strength
			// Taken-out items fill the first empty slots, 5 and then 6.
			Assert.Equal(new[] { "x01_153", "ring01_101" }, Ids().Skip(5).Take(2));
			Assert.Equal(new[] { "Leather Helm" }, Rows(storage.listContent).Select(r => r.GetComponentInChildren<Text>().text));
			var saved = new List<StorageDataSet>();
			Gatekeeper.loadStorageItems(saved);
			Assert.Equal(new[] { "helm01_100" }, saved.Select(s => s.itemID));
		}

		// Nothing changes hands: short of gold, a full inventory, a locked slot, an item the storage refuses, a full storage.
		[Fact]
		public void Rule_TradesRefused()
		{
			// Eleven items leave only slot 11 empty. Only slot 0 is locked.
			var items = new[] { "sword01_100", "puppet01_100" }.Concat(Enumerable.Repeat("x01_156", 9)).ToArray();
			var player = Boot(Universe.PlayerClass.Sword, items, locks: new[] { true });
			var shop = UIShopPanelController.instance;
			WalkTo(TriglavScenes.Floor01Shopper, () => shop.isOpen, "the shop");
			// The character starts with no gold, so the buy is refused and the panel stays open.
			var info = Trade(Rows(shop.listContent)[0]);   // no gold
			Assert.True(info.isOpen);
			Assert.Equal("", Slot(11).itemID);
			player.stats.gold.write(1000);
			// The first good's price, read before buying it, is taken from the 1000 only once.
			int price = shop.getPrice(0);
			Trade(Rows(shop.listContent)[0]);   // bought into the last empty slot
			Trade(Rows(shop.listContent)[0]);   // no empty slot
			Assert.True(info.isOpen);
			Assert.Equal(1000 - price, player.stats.gold.read());
			// A locked slot's trade button shows but cannot be pressed.
			Trade(Slot(0).gameObject);   // locked
			Assert.False(info.tradeButton.interactable);
			Assert.True(info.isOpen);
			items = Ids();
			Assert.Equal("sword01_100", items[0]);
			// Only the one buy went through, and nothing was sold.
			Assert.Equal((1, 0), (PlayerController.getRecord().buyItems, PlayerController.getRecord().sellItems));
			Assert.True(Driver.Tap(info.GetComponentsInChildren<Button>().Single(b => b.name == "CloseButton")));
			Assert.True(Driver.Tap(shop.GetComponentsInChildren<Button>().Single(b => b.name == "CloseButton")));

			// Fourteen kept items leave room for one more in the 15-slot storage.
			Gatekeeper.saveStorageItems(Enumerable.Repeat("x01_153", 14).Select(id => new StorageDataSet(id)).ToList());
			var storage = UIStoragePanelController.instance;
			WalkTo(TriglavScenes.Floor01Storage, () => storage.isOpen, "the storage");
			// The inventory is full, so nothing can be taken out.
			Trade(Rows(storage.listContent)[0]);   // no empty slot
			Trade(Slot(0).gameObject);   // locked
			Trade(Slot(1).gameObject);   // a puppet can't be kept
			Assert.Equal(items, Ids());
			// The first sellable slot fills the storage. The next one is refused.
			Trade(Slot(2).gameObject);   // the 15th fills the storage
			Trade(Slot(3).gameObject);
			Assert.Equal(new[] { "", "x01_156" }, Ids().Skip(2).Take(2));
			var saved = new List<StorageDataSet>();
			Gatekeeper.loadStorageItems(saved);
			// Fifteen items, exactly the limit.
			Assert.Equal(15, saved.Count);
		}

		// checkItems: any of the OR list and all of the AND list (each a possession or an absence); none given passes.
		[Theory]
		[InlineData("Elixir+,Key+", null, true)]
		[InlineData("Elixir+", null, false)]
		[InlineData("Elixir-", "", true)]
		[InlineData(null, "Nostrum+,Key+", true)]
		[InlineData("", "Nostrum+,Key+", true)]   // an inspector's empty OR list is no OR condition
		[InlineData(null, "Nostrum+,Elixir+", false)]
		[InlineData("Elixir+", "Nostrum+", false)]
		[InlineData("Key+", "Elixir-", true)]
		[InlineData(null, null, true)]
		public void Rule_CheckItems_OrAnd(string or, string and, bool expected)
		{
			// Holding a Nostrum and a key, with no Elixir.
			Boot(Universe.PlayerClass.Sword, new[] { "x01_150", "key01_100" });
			// Checks turns null into no list and "" into an empty one. Both pass, as the data rows
			// show.
			Assert.Equal(expected, UIInventoryController.checkItems(Checks(or), Checks(and)));
		}

		// getShopItems: every necessary item in the rank range whose type is in the mask, plus up to randomItemCount
		// of the rest on sale there, sorted by type and price.
		[Theory]
		[InlineData(1, 1, ItemType.Puppet, 3, "puppet01_100")]
		[InlineData(2, 2, ItemType.Potion | ItemType.Ring | ItemType.Mantle, 2, "?,?")]
		[InlineData(3, 9, ItemType.Sword, 5, "")]
		public void Rule_GetShopItems_RankRangeTypeMaskRandomCount(int rankL, int rankH, ItemType types, int randomCount, string expected)
		{
			Boot(Universe.PlayerClass.Sword);
			// randomItemCount caps the extra goods. Rank 3 to 9 swords yield none in the third
			// row.
			var goods = ItemLiblary.instance.getShopItems(new ShopRequestDataSet { rankL = rankL, rankH = rankH, itemTypes = types, randomItemCount = randomCount });
			// Each "?" counts one good of any id. Named ids must be present and necessary.
			var want = expected.Split(',', StringSplitOptions.RemoveEmptyEntries);
			Assert.Equal(want.Length, goods.Count);
			Assert.All(want.Where(w => w != "?"), w => Assert.Contains(goods, g => g.itemID == w && g.necessary));
			// Every good lies in the rank range, matches the type mask, and is either necessary or
			// marketing.
			Assert.All(goods, g => Assert.True(g.rank >= rankL && g.rank <= rankH && (g.itemType & types) != 0 && (g.necessary || g.marketing), g.itemID));
			Assert.Equal(goods.Count, goods.Select(g => g.itemID).Distinct().Count());
			// Ordered by type priority, then by price as sellPrice × priceMultiplier.
			Assert.Equal(goods.OrderBy(g => ItemLiblary.getItemSortPriority(g.itemType)).ThenBy(g => g.sellPrice * g.priceMultiplier), goods);
		}

		// A row whose quoted name holds a line break reads on over two lines; the rows after it read as before.
		[Fact]
		public void Rule_ShopTable_GluesARowSplitOverTwoLines()
		{
			Boot(Universe.PlayerClass.Sword);
			var lib = ItemLiblary.instance;
			var path = Path.Combine(prefsDir, "ShopPrice.tsv");
			// Keeps the real table's header line, then writes one row broken across two lines and
			// one whole row after it, joined by "\r\n".
			File.WriteAllText(path, string.Join("\r\n", File.ReadAllLines(Path.Combine(TriglavScenes.dataDir, "ShopPrice.tsv")).Take(1).Concat(new[] {
				"1\t1\t1\tx01_153\t\"Elixir", "of Life\"\tPotion\t50\t3\t5", "2\t1\t1\tx01_158\t\"Hydrabrew\"\tPotion\t20\t2\t5" })));
			// The table is swapped in and parsed again, and initShopData rewrites the item prices.
			lib.shopPriceCSV = StandIn.TextAssetFromFile(path);
			lib.initShopData();
			var goods = lib.getShopItems(new ShopRequestDataSet { rankL = 5, rankH = 5, itemTypes = ItemType.Potion, randomItemCount = 0 });
			// The order shows the sort by price: Hydrabrew at 20 × 2 = 40 comes before Elixir at
			// 50 × 3 = 150.
			Assert.Equal(new[] { "x01_158", "x01_153" }, goods.Select(g => g.itemID));
			// The line break inside the quotes stays in the display name.
			Assert.Equal("Elixir\r\nof Life", goods[1].dispName);
			// The glued row's price columns are written into the Elixir's common stats.
			Assert.Equal((50, 3), (lib.items["x01_153"].common.sellPrice, lib.items["x01_153"].common.priceMultiplier));
		}

		[Fact]
		public void Rule_GoldBox_AddsTheRolledGoldWithItsPopup()
		{
			var player = Boot(Universe.PlayerClass.Axe);
			// An extra box with a "gold" drop, placed clear of the scene's own box.
			var box = TriglavScenes.MakeTreasuryBox(StageRoot.instance.gameObject, "gold", new Vector2(120f, -100f));
			var view = UITreasuryBoxViewController.instance;
			WalkTo(box.transform.position, () => view.isOpen, "the treasure view");
			// For gold, the icon tap adds it at once, with no info panel.
			Assert.True(Driver.Tap(view.icon));
			long gold = player.stats.gold.read();
			Assert.InRange(gold, 10L, 50L);
			Assert.Equal(gold, PlayerController.getRecord().totalGold);
			var popup = Driver.FindAll<Text>().Single(t => t.transform.parent.name == "GoldPopup(Clone)");
			// "#,0" adds group separators. In the 10 to 50 range it prints the plain number.
			Assert.Equal(gold.ToString("#,0"), popup.text);
			Assert.False(view.isOpen);
			Assert.False(UIItemInfoPanelController.instance.isOpen);
			StandIn.RunSeconds(2f);
			// After two seconds both the box and its popup are destroyed.
			Assert.True(box == null && popup == null);
		}

		[Fact]
		public void Rule_InfoPanelGetButton_NoEmptySlot()
		{
			// All twelve slots are full.
			var full = Enumerable.Repeat("x01_156", 12).ToArray();
			Boot(Universe.PlayerClass.Dagger, full);
			var view = UITreasuryBoxViewController.instance;
			var box = Driver.FindAll<TreasuryBoxController>().Single(b => b.gameObject.activeInHierarchy);
			WalkTo(box.transform.position, () => view.isOpen, "the treasure view");
			Driver.Tap(view.icon);
			var info = UIItemInfoPanelController.instance;
			Assert.True(info.isOpen && info.getButton.gameObject.activeSelf);
			// The button shows but cannot be pressed while no slot is empty.
			Assert.False(info.getButton.interactable);
			Driver.Tap(info.getButton);
			StandIn.Run(2);
			Assert.Equal(full, Ids());
			// Nothing is taken: the box, the view and the panel all stay.
			Assert.True(box != null && view.isOpen && info.isOpen);
		}

		// An item drops with notEmptyWeight percent, picked from the list's lines.
		[Theory]
		[InlineData(0f)]
		[InlineData(50f)]
		[InlineData(100f)]
		public void Rule_DropRoll_HonoursNotEmptyWeight(float notEmptyWeight)
		{
			var dropper = TriglavScenes.MakeItemDropper("boss", notEmptyWeight);
			// The seed set in GameTest's constructor makes these 400 rolls the same on every run.
			var rolls = Enumerable.Range(0, 400).Select(i => dropper.doItemRoll()).ToList();
			int drops = rolls.Count(r => r != string.Empty);
			Assert.All(rolls.Where(r => r != string.Empty), r => Assert.Contains(r, DropList("boss")));
			// The count must fall within ±60 of the expected share. For 50 that is 140 to 260, and
			// for 0 it is at most 60.
			Assert.InRange(drops, 400 * notEmptyWeight / 100f - 60, 400 * notEmptyWeight / 100f + 60);
			// At 100 every line of the list turns up at least once across the 400 rolls.
			if (notEmptyWeight == 100f) Assert.Equal(DropList("boss").Distinct().OrderBy(x => x), rolls.Distinct().OrderBy(x => x));
		}

		// A boss drops its fixed item while its flag pattern's match equals isLogicInvert (here: until flag 3.0 is set),
		// and rolls its own list after.
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void Rule_BossDropper_FixedItemUntilItsFlagIsSet(bool flagSet)
		{
			Boot(Universe.PlayerClass.Sword);
			var boss = TriglavScenes.MakeEnemy(StageRoot.instance.gameObject, "Boss", new Vector2(120f, -100f), true);
			var dropper = boss.GetComponent<CustomItemDropperForBoss>();
			dropper.fixedItemID = "key01_100";
			// Flag group 3, bit 0 alone.
			dropper.AND_FlagsPattern = new[] { new FlagController_FlagDataSet(3, 1) { useBit0 = true } };
			// Group 3, bit 0 is index 3 × 16 + 0 = 48.
			FlagController.setByIndex(3 * 16, flagSet);
			// One frame later the box stands at the boss's position.
			boss.doDead(true);
			StandIn.Run(1);
			var box = Driver.FindAll<TreasuryBoxController>().Single(b => (Vector2)b.transform.position == new Vector2(120f, -100f));
			if (flagSet) Assert.Contains(box.itemID, DropList("boss"));
			else Assert.Equal("key01_100", box.itemID);
		}
	}
}
