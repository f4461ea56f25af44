// The System scene: SystemRoot and FloorController, the item library, sound libraries, the store, and the HUD
// (UIRoot) with the inventory, heal / special toggles, stats, treasure view, item info, shop, storage, toasts,
// dead cover and dialogs. The floors are loaded into it additively by FloorController.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav.Example
{
	public static partial class TriglavScenes
	{
		/// <summary>
		/// Slots are named Slot00 to Slot11 from this count, using the two-digit format in
		/// MakeInventory.
		/// </summary>
		public const int InventorySlotCount = 12;
		/// <summary>
		/// Height in pixels of the bottom strip; MainWindow takes the rest. On a 1080-pixel-high
		/// screen the window is 980 high and centred 50 up, so it spans y 100 to 1080 and the strip
		/// spans 0 to 100.
		/// </summary>
		public const float InventoryHeight = 100f;
		/// <summary>
		/// These names are both the clip names in UIAudioLibrary and the names given to every
		/// inventory ItemController, so the two must stay equal.
		/// </summary>
		public const string EquipClip = "equip", EquipPuppetClip = "equip_puppet", EquipPotionClip = "equip_potion";

		public static void BuildSystem()
		{
			// SystemRoot and FloorController share the System root object. Driver.WaitForField
			// polls SystemRoot.state.
			var root = new GameObject("System");
			Add<SystemRoot>(root);
			Add<FloorController>(root);

			MakeItemLiblary();
			var audio = new GameObject("Audio");
			// One hit sound, with volume drawn from 0.8 to 1 and pitch fixed at 1.
			Add<SEAudioLibrary>(audio).clips = new[] { new AudioClipDataSet { clip = BlankClip("hit"), randomVolume = new MinMaxFloat(0.8f, 1f), randomPitch = new MinMaxFloat(1f, 1f) } };
			Add<UIAudioLibrary>(audio).clips = new[] { BlankClip(EquipClip), BlankClip(EquipPuppetClip), BlankClip(EquipPotionClip) };
			MakeIAPManager();

			MakeHUD();
		}

		// ItemLiblary with the item table, the shop table and a blank icon named after every iconName in the table.
		public static ItemLiblary MakeItemLiblary()
		{
			var lib = Add<ItemLiblary>(new GameObject("ItemLiblary"));
			lib.ItemLiblaryJson = DataFile("ItemLiblary.json");
			lib.shopPriceCSV = DataFile("ShopPrice.tsv");
			var icons = new List<Sprite>();
			var names = new HashSet<string>();
			// The JSON is parsed here only to collect icon names, with each top-level property an
			// item holding per-class objects. A missing class or iconName yields null through ?[ ]
			// and the indexer, and null or empty names are skipped.
			foreach (var item in JObject.Parse(lib.ItemLiblaryJson.text).Properties())
				foreach (var cls in new[] { "common", "sword", "axe", "dagger" })
				{
					var iconName = (string)item.Value[cls]?["iconName"];
					// HashSet.Add returns false for a name seen before, so two items sharing an
					// icon yield one sprite. itemPictures keeps first-seen order.
					if (!string.IsNullOrEmpty(iconName) && names.Add(iconName)) icons.Add(BlankSprite(iconName, 64, 64));
				}
			lib.itemPictures = icons.ToArray();
			return lib;
		}

		public static UIRoot MakeHUD()
		{
			var canvas = MakeCanvas("UIRoot");
			var ui = Add<UIRoot>(canvas);
			ui.emptySprite = BlankSprite("empty", 64, 64);

			// the stage window above the inventory (UIFrameFitter fits it to the screen)
			var fitter = Add<UIFrameFitter>(canvas);
			var frame = MakeUI("MainWindow", canvas);
			var frameRT = (RectTransform)frame.transform;
			// Centre anchors make sizeDelta the absolute size: the window is the screen height
			// less the strip, shifted up by half the strip so it sits on top of it.
			frameRT.anchorMin = frameRT.anchorMax = new Vector2(0.5f, 0.5f);
			frameRT.sizeDelta = new Vector2(Screen.width, Screen.height - InventoryHeight);
			frameRT.anchoredPosition = new Vector2(0f, InventoryHeight / 2f);
			fitter.frame = frameRT;
			fitter.stageTouchArea = (RectTransform)MakeUI("StageTouchArea", frame).transform;
			var bottom = MakeUI("Bottom", canvas);
			var bottomRT = (RectTransform)bottom.transform;
			// Anchored to the bottom edge across the full width with a bottom pivot, so sizeDelta
			// (0, 100) gives a full-width strip 100 high at the foot of the screen.
			bottomRT.anchorMin = Vector2.zero;
			bottomRT.anchorMax = new Vector2(1f, 0f);
			bottomRT.pivot = new Vector2(0.5f, 0f);
			bottomRT.sizeDelta = new Vector2(0f, InventoryHeight);
			fitter.bottom = bottomRT;
			// mainWindow and fitter.frame are the same RectTransform.
			ui.mainWindow = frameRT;

			MakeInventory(bottom);
			// MakeToggle adds UIToggleButtonEvent to the toggle's own object, so GetComponent
			// finds it there.
			ui.HealButton = MakeToggle("HealButton", bottom).GetComponent<UIToggleButtonEvent>();
			ui.SpecialButton = MakeToggle("SpecialButton", bottom).GetComponent<UIToggleButtonEvent>();

			var lifeBar = MakeUI("LifeBar", frame);
			// The Bar image is a child of the gauge, and UIPlayerLifeBarController sits beside the
			// gauge on LifeBar.
			Add<UIBarGaugeController>(lifeBar).bar = MakeImage("Bar", lifeBar);
			Add<UIPlayerLifeBarController>(lifeBar);

			var stats = Add<UIStatsPanelController>(MakeUI("StatsPanel", frame));
			stats.floorText = MakeText("FloorText", stats.gameObject);
			stats.experienceText = MakeText("ExperienceText", stats.gameObject);
			stats.goldText = MakeText("GoldText", stats.gameObject);
			stats.killText = MakeText("KillText", stats.gameObject);

			// The treasure view, stats, life bar and toast sit inside MainWindow; the item info,
			// shop and storage panels sit on the canvas.
			MakeTreasuryBoxView(frame);
			MakeItemInfoPanel(canvas);
			MakeShopPanel(canvas);
			MakeStoragePanel(canvas);
			var toast = MakeCanvasGroup("SavedToast", frame, false);
			Add<UISavedToastController>(toast);
			MakeLocalizedText("Text", toast, "Saved", "セーブしました");
			var alert = MakeImage("DamageAlert", canvas);
			// Red with zero alpha, so the alert starts invisible while stretched over the whole
			// canvas.
			alert.color = new Color(1f, 0f, 0f, 0f);
			var alertCtrl = Add<DamageAlertController>(alert.gameObject);
			// _customEasing is read by reflection. AnimationCurve is a reference type, so setting
			// keys changes the component's own curve, here a linear ramp from (0,0) to (1,1). A
			// renamed field makes GetField return null and the build throw.
			SerializedEvent<AnimationCurve>(alertCtrl, "_customEasing").keys = new[] { new Keyframe(0f, 0f), new Keyframe(1f, 1f) };

			// dead cover: RIP or revived by a puppet, with the penalties
			var dead = MakeCanvasGroup("DeadCover", canvas, false);
			ui.deadCover = dead.GetComponent<CanvasGroup>();
			// The RIP and revive texts are stored as GameObjects; both start active inside the
			// hidden cover.
			ui.deadCoverRip = MakeLocalizedText("Rip", dead, "R.I.P.", "R.I.P.").gameObject;
			ui.deadCoverRevive = MakeLocalizedText("Revive", dead, "The puppet took your place.", "身代わり人形が守ってくれた。").gameObject;
			ui.deadCoverGoldPenaltyText = MakeText("GoldPenaltyText", dead);
			ui.deadCoverExperiencePenaltyText = MakeText("ExperiencePenaltyText", dead);
			ui.puppetScapegoatEffectPrefab = Template("PuppetScapegoatEffect", true);

			MakeDeleteResurrectDialog(canvas);
			ui.holdPointer = MakeImage("HoldPointer", canvas);
			// The HUD's cover is built directly as a visible group, just as MakeCover builds one,
			// and is passed to the exit dialog.
			ui.cover = MakeCanvasGroup("Cover", canvas, true).GetComponent<CanvasGroup>();
			MakeSceneDialogs(canvas, ui.cover);
			return ui;
		}

		// The inventory: 12 slots, each a Toggle with UIToggleButtonEvent, its icon and equip / use / lock / selected marks.
		public static UIInventoryController MakeInventory(GameObject parent)
		{
			var go = MakeUI("Inventory", parent);
			var inv = Add<UIInventoryController>(go);
			for (int i = 0; i < InventorySlotCount; i++)
			{
				// i.ToString("00") pads to two digits, so slot 3 is Slot03.
				var slot = MakeToggle("Slot" + i.ToString("00"), go).gameObject;
				var item = Add<ItemController>(slot);
				item.equipAudioClipName = EquipClip;
				item.equipAudioClipNameForPuppet = EquipPuppetClip;
				item.equipAudioClipNameForPotion = EquipPotionClip;
				// The Icon, Equip, Use and Locked images start active; only the Selected mark is
				// deactivated.
				item.iconImage = MakeImage("Icon", slot);
				item.equipImage = MakeImage("Equip", slot);
				item.useImage = MakeImage("Use", slot);
				item.lockedImage = MakeImage("Locked", slot);
				item.selectedImage = MakeImage("Selected", slot).gameObject;
				item.selectedImage.SetActive(false);
			}
			return inv;
		}

		public static UITreasuryBoxViewController MakeTreasuryBoxView(GameObject parent)
		{
			var go = MakeCanvasGroup("TreasuryBoxView", parent, false);
			var view = Add<UITreasuryBoxViewController>(go);
			view.frame = MakeUI("Frame", go);
			view.icon = MakeImage("Icon", view.frame);
			// The icon becomes tappable through an added Button whose onClick calls view.onTouch.
			// Driver.Tap on the Icon object reaches it through the Button's click handler.
			view.icon.gameObject.AddComponent<Button>().onClick.AddListener(view.onTouch);
			var popup = Template("GoldPopup", true);   // a prefab: its clone is active when doGoldPopup looks for its Text
			MakeText("Text", popup);
			popup.SetActive(false);
			view.goldPopupTemp = popup;
			return view;
		}

		public static UIItemInfoPanelController MakeItemInfoPanel(GameObject parent)
		{
			var go = MakeUI("ItemInfoPanel", parent);
			// The panel gets a CanvasGroup with its default values rather than going through
			// MakeCanvasGroup, so it is not hidden here.
			go.AddComponent<CanvasGroup>();
			var info = Add<UIItemInfoPanelController>(go);
			info.icon = MakeImage("Icon", go);
			info.nameText = MakeText("NameText", go);
			info.statsText = MakeText("StatsText", go);
			// The get and trade buttons get no listener here, and the trade button carries its own
			// Text child.
			info.getButton = MakeButton("GetButton", go);
			info.tradeButton = MakeButton("TradeButton", go);
			MakeText("Text", info.tradeButton.gameObject);
			MakeButton("CloseButton", go, info.doClose);
			return info;
		}

		public static UIShopPanelController MakeShopPanel(GameObject parent)
		{
			var go = MakeUI("ShopPanel", parent);
			go.AddComponent<CanvasGroup>();
			var shop = Add<UIShopPanelController>(go);
			// listContent is an empty holder. The row template is its sibling, not its child, and
			// is kept inactive.
			shop.listContent = MakeUI("ListContent", go).transform;
			var row = MakeUI("ItemRow", go);
			MakeImage("Icon", row);
			MakeText("NameText", row);
			MakeText("PriceText", row);
			row.AddComponent<Button>();   // a tap opens the good's item info
			row.SetActive(false);
			shop.itemRowTemp = row;
			MakeButton("CloseButton", go, shop.doClose);
			return shop;
		}

		public static UIStoragePanelController MakeStoragePanel(GameObject parent)
		{
			var go = MakeUI("StoragePanel", parent);
			go.AddComponent<CanvasGroup>();
			var storage = Add<UIStoragePanelController>(go);
			storage.listContent = MakeUI("ListContent", go).transform;
			// Storage rows carry an icon and a name but no price text, unlike the shop's rows.
			var row = MakeUI("ItemRow", go);
			MakeImage("Icon", row);
			MakeText("NameText", row);
			row.AddComponent<Button>();   // a tap opens the kept item's info
			row.SetActive(false);
			storage.itemRowTemp = row;
			MakeButton("CloseButton", go, storage.doClose);
			return storage;
		}
	}
}
