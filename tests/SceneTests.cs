// Issue 4: the Title, Load and NewGame scenes, the System boot, the purchases (slot, resurrection), the back key and
// the small screens, each run from the example's scenes and tapped through as a player would.
using System.Linq;
using SyvoNo.Triglav.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SyvoNo.Triglav.Tests
{
	/// <summary>
	/// Each test writes its saves through Gatekeeper before loading a scene. It then drives the
	/// scenes through StandIn frames and Driver taps, and reads back both the UI and the stored
	/// data.
	/// </summary>
	public class SceneTests : GameTest
	{
		// A character saved as NewGame saves one (summary, then its data), with the given state.
		static CharacterSaveData SaveCharacter(string name, Universe.PlayerClass playerClass, string floor = "floor01", int entry = 0,
			float playTime = 0f, bool rip = false, long exp = 0, long gold = 0, long kill = 0)
		{
			// The summary holds only floor and entry, with zero counters. Play time, RIP,
			// experience, gold and kills are set on the data, so tests that see them on a slot or
			// in the dialog rely on saveCharacterData passing them on.
			var sum = new CharacterSummary(name, playerClass, floor, entry, 0, 0, 0, 0, 0f);
			var data = new CharacterSaveData(Application.version, sum.id, name, playerClass)
			{
				lastFloorName = floor, enterIndex = entry, playTime = playTime, isRIP = rip, experience = exp, gold = gold, kill = kill
			};
			Gatekeeper.saveCharacterSummary(sum);
			Gatekeeper.saveCharacterData(data);
			return data;
		}

		// The slot count as a purchase leaves it (read, then written and saved).
		static void SetSlotCount(int count)
		{
			Universe.getCharacterSlotCount();
			Universe.updateCharacterSlotCount(count);
		}

		static LoadSceneController OpenLoad()
		{
			StandIn.LoadScene(TriglavScenes.Load);
			// The Load scene counts as ready only once its controller exists and reports
			// initialized. Before that, slots and buttons may not be built.
			Driver.RunUntil(() => LoadSceneController.instance != null && LoadSceneController.instance.initialized, "the Load scene");
			return LoadSceneController.instance;
		}

		static NewGameSceneController OpenNewGame()
		{
			StandIn.LoadScene(TriglavScenes.NewGame);
			Driver.RunUntil(() => NewGameSceneController.instance != null && NewGameSceneController.instance.initialized, "the NewGame scene");
			return NewGameSceneController.instance;
		}

		static UICharacterSummuryButton[] Slots()
		{
			// FindAll can return hidden slot buttons. Only the ones active in the hierarchy count
			// as shown.
			return Driver.FindAll<UICharacterSummuryButton>().Where(b => b.gameObject.activeInHierarchy).ToArray();
		}

		static UILoadNewCharacterButton[] FreeSlots()
		{
			return Driver.FindAll<UILoadNewCharacterButton>().Where(b => b.gameObject.activeInHierarchy).ToArray();
		}

		static string Preview(UICharacterSummuryButton slot)
		{
			var frame = slot.transform.Find("CharacterFrame");
			// The preview is the names of CharacterFrame's children joined by commas. A single
			// AxeMasterPreview child gives "AxeMasterPreview".
			return string.Join(",", Enumerable.Range(0, frame.childCount).Select(i => frame.GetChild(i).gameObject.name));
		}

		static void BackKey()
		{
			StandIn.QueueKey(KeyCode.Escape);
			// One step is enough for the queued Escape to be read.
			StandIn.Step();
		}

		// ---- 1. Title

		[Fact]
		public void Job1_Title_AppliesSavedLanguageAndVolumes_FadesCover_StartOpensLoad()
		{
			Gatekeeper.saveLanguage(SystemLanguage.Japanese);
			Gatekeeper.saveMasterVolume(-4f);
			Gatekeeper.saveBGMVolume(-22f);
			Gatekeeper.saveSEVolume(-7f);

			StandIn.LoadScene(TriglavScenes.Title);
			var title = TitleSceneController.instance;
			// The saved language and volumes are in effect as soon as LoadScene returns, before
			// any waiting.
			Assert.Equal(SystemLanguage.Japanese, Universe.Language);
			float master, bgm, se;
			Assert.True(title.audioMixer.GetFloat("MasterVolume", out master));
			Assert.True(title.audioMixer.GetFloat("BGMVolume", out bgm));
			Assert.True(title.audioMixer.GetFloat("SEVolume", out se));
			Assert.Equal(new[] { -4f, -22f, -7f }, new[] { master, bgm, se });

			// The cover is given up to 3 seconds to fade. The quit message is read afterwards in
			// the saved language.
			Driver.RunUntil(() => title.cover.alpha <= 0f, "the title cover to fade out", 3f);
			Assert.Equal("ゲームを終了しますか？", Driver.Find<Text>("MessageQuit").text);

			Assert.True(Driver.TapButton("StartButton"));
			Driver.WaitForScene(TriglavScenes.Load, 3f);
			// Start replaces the Title with Load rather than adding Load on top of it.
			Assert.False(Driver.IsSceneLoaded(TriglavScenes.Title));
		}

		// Ten taps on the logo, each within 0.5 s of the last, open the debug code panel; a slow tap starts the count anew.
		[Fact]
		public void Job1_Title_TenQuickLogoTapsOpenDebugPanel_SlowTapRestartsCount()
		{
			StandIn.LoadScene(TriglavScenes.Title);
			var title = TitleSceneController.instance;
			// The 1.2 seconds let the Title settle before the logo taps start.
			StandIn.RunSeconds(1.2f);
			var logo = Driver.Find<Button>("SyvoNoLogo");
			// Nine taps 0.3 s apart make a count of 9, one short of opening the panel.
			for (int i = 0; i < 9; i++) { Assert.True(Driver.Tap(logo)); StandIn.RunSeconds(0.3f); }
			Assert.Equal(0f, title.debugCodeCanvas.alpha);

			// This wait adds to the loop's last 0.3 s, so the next tap comes 0.9 s after the
			// ninth, more than 0.5 s, and the count starts again at 1.
			StandIn.RunSeconds(0.6f);   // too slow: this tap counts as the first
			Driver.Tap(logo);
			Assert.Equal(0f, title.debugCodeCanvas.alpha);
			// Eight more quick taps bring the count to 9. The panel stays non-interactable until
			// the tenth.
			for (int i = 0; i < 8; i++) { StandIn.RunSeconds(0.3f); Driver.Tap(logo); }
			Assert.False(title.debugCodeCanvas.interactable);
			StandIn.RunSeconds(0.3f);
			Driver.Tap(logo);   // the tenth quick one
			Assert.Equal(1f, title.debugCodeCanvas.alpha);
			Assert.True(title.debugCodeCanvas.interactable);
		}

		// ---- 2. Load

		[Fact]
		public void Job2_Load_ShowsSavedCharacterAndFreeSlot_FreeSlotOpensNewGame()
		{
			SetSlotCount(2);
			// A play time of 3725 s is 1 h 2 min 5 s, which the slot shows as "01:02:05".
			SaveCharacter("Alice", Universe.PlayerClass.Axe, "floor02", 0, playTime: 3725f);
			var load = OpenLoad();

			var slot = Assert.Single(Slots());
			Assert.Equal("Alice", slot.nameText.text);
			Assert.Equal(CommonHelper.makeFloorName("floor02"), slot.floorText.text);
			// floor02 must show with the "02F" prefix built by makeFloorName.
			Assert.StartsWith("02F", slot.floorText.text);
			Assert.Equal("01:02:05", slot.playeTimeText.text);
			Assert.Equal("AxeMasterPreview", Preview(slot));
			var free = Assert.Single(FreeSlots());
			// With 2 slots, fewer than 3, the add-slot button stays visible.
			Assert.True(load.addCharacterSlotButton.gameObject.activeSelf);

			Assert.True(Driver.Tap(free));
			Driver.WaitForScene(TriglavScenes.NewGame, 3f);
			Assert.False(Driver.IsSceneLoaded(TriglavScenes.Load));
		}

		// As many character buttons as characters fit in the slots, an empty-slot button for each slot left, the add-slot
		// button while there are fewer than 3 slots.
		[Theory]
		[InlineData(0, 1, 0, 1, true)]
		[InlineData(1, 3, 1, 2, false)]
		[InlineData(3, 2, 2, 0, true)]
		public void Job2_Load_SlotLayoutFollowsCharactersAndSlotCount(int characters, int slotCount, int shown, int free, bool addButton)
		{
			// The cases trace as follows. No characters in 1 slot gives 0 shown and 1 free. One
			// character in 3 slots gives 1 and 2, with no add button. Three characters in 2 slots
			// show only 2, with 0 free, and the add button still shows at 2 slots.
			SetSlotCount(slotCount);
			// Casting i to PlayerClass gives each hero the class at index 0, 1 or 2.
			for (int i = 0; i < characters; i++) SaveCharacter("Hero" + i, (Universe.PlayerClass)i);
			var load = OpenLoad();

			Assert.Equal(shown, Slots().Length);
			Assert.Equal(free, FreeSlots().Length);
			Assert.Equal(addButton, load.addCharacterSlotButton.gameObject.activeSelf);
		}

		// ---- 3. NewGame

		[Theory]
		[InlineData(0, Universe.PlayerClass.Sword)]
		[InlineData(1, Universe.PlayerClass.Axe)]
		[InlineData(2, Universe.PlayerClass.Dagger)]
		public void Job3_NewGame_ClassAndNewName_SavesCharacterWithStartingItems_LoadsSystem(int index, Universe.PlayerClass playerClass)
		{
			var ng = OpenNewGame();
			// Selector buttons are named after the class, such as "AxeClassSelector".
			Assert.True(Driver.TapButton(playerClass + "ClassSelector"));
			// One second lets the class choice finish before the name panel is checked.
			StandIn.RunSeconds(1f);
			Assert.True(ng.nameInputPanel.interactable);
			foreach (var panel in Driver.FindAll<UINewInfoPanel>())
				Assert.Equal(panel.playerClass == playerClass, panel.isOpen);
			Assert.Equal(new[] { index == 0, index == 1, index == 2 },
				new[] { ng.swordSelector.activeSelf, ng.axeSelector.activeSelf, ng.daggerSelector.activeSelf });

			Driver.Type(ng.nameInputPanel.GetComponentInChildren<InputField>(), "Neo");
			Assert.True(Driver.Tap(ng.okButton));
			// OK saves the character at once, before System loads, on floor01.
			var sum = Gatekeeper.loadCharacterSummary("Neo");
			Assert.NotNull(sum);
			Assert.Equal(playerClass, sum.playerClass);
			Assert.Equal("floor01", sum.lastFloorName);
			var data = Gatekeeper.loadCharacterData(sum.id);
			Assert.Equal("Neo", data.name);
			Assert.Equal(playerClass, data.playerClass);
			var initial = playerClass == Universe.PlayerClass.Sword ? SwordMasterInitial.items
				: playerClass == Universe.PlayerClass.Axe ? AxeMasterInitial.items : DaggerMasterInitial.items;
			// The character's first items must be its class's starting items in order. Equip slot
			// 0 is set.
			Assert.Equal(initial, data.items.Take(initial.Length));
			Assert.True(data.equips[0]);

			Driver.WaitForScene(TriglavScenes.System, 3f);
			// System starts with the new character as the current save data.
			Assert.Equal(sum.id, Universe.currentCharacterSaveData.id);
		}

		// OK with an empty name or a used one shows that error only, saves nothing and stays in NewGame.
		[Theory]
		[InlineData("", "ErrorMessageEmpty")]
		[InlineData("Bob", "ErrorMessageUsed")]
		public void Job3_NewGame_EmptyOrUsedName_ShowsItsErrorAndSavesNothing(string name, string shownError)
		{
			var bob = SaveCharacter("Bob", Universe.PlayerClass.Sword);
			var ng = OpenNewGame();
			Driver.TapButton("DaggerClassSelector");
			StandIn.RunSeconds(1f);
			Driver.Type(ng.nameInputPanel.GetComponentInChildren<InputField>(), name);
			// The 1.5 s after OK leaves time for a wrongly started scene load to show.
			Assert.True(Driver.Tap(ng.okButton));
			StandIn.RunSeconds(1.5f);

			foreach (var error in new[] { ng.errorMessage_empty, ng.errorMessage_invalid, ng.errorMessage_used })
				Assert.Equal(error.gameObject.name == shownError ? 1f : 0f, error.alpha);
			Assert.Single(Gatekeeper.loadCharactersSummury().characters);
			// Bob keeps his Sword class even though Dagger was picked, so nothing was overwritten.
			Assert.Equal(Universe.PlayerClass.Sword, Gatekeeper.loadCharacterData(bob.id).playerClass);
			Assert.True(Driver.IsSceneLoaded(TriglavScenes.NewGame));
			Assert.False(Driver.IsSceneLoaded(TriglavScenes.System));

			Driver.Type(ng.nameInputPanel.GetComponentInChildren<InputField>(), "Bobby");   // typing clears the error
			// Any typing hides both the empty-name and the used-name errors.
			Assert.Equal(0f, ng.errorMessage_empty.alpha + ng.errorMessage_used.alpha);
		}

		// ---- 4. System boot

		[Fact]
		public void Job4_SystemBoot_TappedCharacterStandsOnSavedFloorAtEntry_ControlEnabled()
		{
			SaveCharacter("Carol", Universe.PlayerClass.Dagger, "floor02", 1);
			OpenLoad();
			Assert.True(Driver.Tap(Assert.Single(Slots())));
			Driver.WaitForScene(TriglavScenes.System, 3f);
			// The field may take up to 10 seconds after System loads.
			Driver.WaitForField(10f);

			Assert.Equal("floor02", FloorController.currentFloorName);
			Assert.Equal(1, FloorController.currentEntryIndex);
			var player = PlayerController.instance;
			Assert.Equal(Universe.PlayerClass.Dagger, player.playerClass);
			Assert.Equal("Carol", player.stats.dispName);
			Vector2 at = player.transform.position;
			// Entry 1 of floor02 places the player within one unit of (0, -200).
			Assert.True((at - new Vector2(0f, -200f)).magnitude < 1f, "player at " + at);
			Assert.True(Universe.isUserControllEnabled);
			Assert.True(Universe.isInitGenuine);
			Assert.False(Universe.isGenuine);
		}

		// ---- 5. Add a character slot

		[Fact]
		public void Job5_AddSlot_ShowsPrice_DeclinedKeepsCount_AcceptedAddsFreeSlot()
		{
			var load = OpenLoad();
			Assert.True(Driver.Tap(load.addCharacterSlotButton));
			var dialog = UICharacterSlotAddController.instance;
			// The add-slot dialog shows the price returned for the purchase.
			Assert.Equal(1f, load.slotPurchaseDialog.alpha);
			Assert.Equal("$0.99", dialog.priceText.text);
			Assert.True(dialog.okButton.interactable);

			// Without acceptNextPurchase the purchase is declined. The count stays 1, the failed
			// text shows, and the wait cover is closed again.
			Assert.True(Driver.Tap(dialog.okButton));
			Assert.Equal(1, Universe.getCharacterSlotCount());
			Assert.True(dialog.responseDialog.interactable);
			Assert.True(dialog.responceText_failed.gameObject.activeSelf);
			Assert.False(dialog.responceText_complete.gameObject.activeSelf);
			Assert.False(UIWaitCoverController.checkIsOpen());
			Assert.Single(FreeSlots());

			Assert.True(Driver.Tap(dialog.responseDialog.GetComponentInChildren<Button>()));
			Assert.Equal(0f, load.slotPurchaseDialog.alpha);
			Driver.Tap(load.addCharacterSlotButton);
			// The flag is set after reopening the dialog, so only this tap's purchase is accepted.
			StandIn.acceptNextPurchase = true;
			Assert.True(Driver.Tap(dialog.okButton));
			Assert.True(dialog.responceText_complete.gameObject.activeSelf);
			Assert.Equal(2, Universe.getCharacterSlotCount());
			Assert.Equal(2, FreeSlots().Length);
			// At 2 slots the add button remains, because the limit is 3.
			Assert.True(load.addCharacterSlotButton.gameObject.activeSelf);

			// the count outlives the scene (saved)
			Assert.Equal(2, Gatekeeper.loadUserCommonStatus().characterSlotCount);
		}

		// At three slots an accepted purchase adds none (the add button is gone; the dialog still opens by its controller).
		[Fact]
		public void Job5_AddSlot_AtThreeSlotsAcceptedPurchaseKeepsThree()
		{
			SetSlotCount(3);
			var load = OpenLoad();
			Assert.False(load.addCharacterSlotButton.gameObject.activeSelf);
			var dialog = UICharacterSlotAddController.instance;
			// doOpen opens the dialog directly, since its button is hidden at three slots.
			dialog.doOpen();
			StandIn.acceptNextPurchase = true;
			Assert.True(Driver.Tap(dialog.okButton));
			// An accepted purchase at three slots still leaves the count at 3 and shows the failed
			// text.
			Assert.Equal(3, Universe.getCharacterSlotCount());
			Assert.True(dialog.responceText_failed.gameObject.activeSelf);
			// No characters are saved here, so all three slots show as free.
			Assert.Equal(3, FreeSlots().Length);
		}

		// ---- 6. Delete or resurrect

		[Fact]
		public void Job6_LongPressOpensSummaryDialog_DeleteRemovesCharacter()
		{
			SetSlotCount(2);
			var data = SaveCharacter("Dave", Universe.PlayerClass.Sword, "floor02", exp: 12345, gold: 678, kill: 9);
			SaveCharacter("Eve", Universe.PlayerClass.Axe);
			OpenLoad();
			var slot = Slots().Single(s => s.characterSummary.name == "Dave");

			// A 1.6 s hold opens the summary dialog instead of loading the character.
			Assert.True(Driver.Hold(slot.gameObject, 1.6f));
			var dialog = UICharacterDeleteResurrectController.instance;
			Assert.True(dialog.isOpen);
			Assert.Equal("Dave", dialog.characterNameText.text);
			Assert.Equal(CommonHelper.makeFloorName("floor02"), dialog.lastFloorText.text);
			// Experience is shown with thousands separators, so 12345 becomes "12,345".
			Assert.Equal(new[] { "12,345", "678", "9" }, new[] { dialog.expText.text, dialog.goldText.text, dialog.killText.text });
			// A living character gets no resurrect button.
			Assert.False(dialog.resurrectByMoneyButton.gameObject.activeSelf);
			Assert.True(dialog.deleteButton.gameObject.activeSelf);
			Assert.Contains(Driver.FindAll<Transform>(), t => t.parent == dialog.characterFrame && t.name == "SwordMasterPreview");

			Assert.True(Driver.Tap(dialog.deleteButton));
			Assert.False(dialog.isOpen);
			Assert.Null(Gatekeeper.loadCharacterSummary("Dave"));
			Assert.Null(Gatekeeper.loadCharacterData(data.id));
			Assert.NotNull(Gatekeeper.loadCharacterSummary("Eve"));
			Assert.Equal("Eve", Assert.Single(Slots()).nameText.text);
			// Eve is left in one of the 2 slots, so one slot is free.
			Assert.Single(FreeSlots());
		}

		// A dead character's tap opens the dialog instead of loading; resurrecting unpaid is declined, an accepted
		// purchase clears RIP and saves it.
		[Fact]
		public void Job6_DeadCharacterTapOpensDialog_ResurrectDeclinedThenAcceptedClearsRIP()
		{
			var data = SaveCharacter("Fay", Universe.PlayerClass.Axe, rip: true);
			OpenLoad();
			var slot = Assert.Single(Slots());
			// A RIP character's slot shows the RIP preview instead of its class preview.
			Assert.Equal("RIPPreview", Preview(slot));

			Assert.True(Driver.Tap(slot));
			// The 1.5 s confirm that the tap on a dead character started no System load and set no
			// current character.
			StandIn.RunSeconds(1.5f);
			Assert.False(Driver.IsSceneLoaded(TriglavScenes.System));
			Assert.Null(Universe.currentCharacterSaveData);
			var dialog = UICharacterDeleteResurrectController.instance;
			Assert.True(dialog.isOpen);
			Assert.Equal("Fay", dialog.characterNameText.text);
			Assert.True(dialog.resurrectByMoneyButton.gameObject.activeSelf);
			Assert.True(dialog.deleteButton.gameObject.activeSelf);
			Assert.False(dialog.quitButton.gameObject.activeSelf);
			Assert.Equal("$0.99", dialog.resurrectPriceText.text);

			// A declined resurrection leaves isRIP set in both the data and the summary.
			Assert.True(Driver.Tap(dialog.resurrectByMoneyButton));
			Assert.True(dialog.responceText_failed.gameObject.activeSelf);
			Assert.True(Gatekeeper.loadCharacterData(data.id).isRIP);
			Assert.True(Gatekeeper.loadCharacterSummary("Fay").isRIP);

			StandIn.acceptNextPurchase = true;
			Assert.True(Driver.Tap(dialog.resurrectByMoneyButton));
			Assert.True(dialog.responceText_complete.gameObject.activeSelf);
			Assert.False(Gatekeeper.loadCharacterData(data.id).isRIP);
			Assert.False(Gatekeeper.loadCharacterSummary("Fay").isRIP);
			// One step lets the slot redraw with the class preview once RIP is cleared.
			StandIn.Step();
			Assert.Equal("AxeMasterPreview", Preview(Assert.Single(Slots())));

			Assert.True(Driver.Tap(dialog.responseDialog.GetComponentInChildren<Button>()));
			Assert.False(dialog.isOpen);
			Assert.True(Driver.Tap(Assert.Single(Slots())));   // alive now: the tap loads it
			Driver.WaitForScene(TriglavScenes.System, 3f);
			Assert.Equal(data.id, Universe.currentCharacterSaveData.id);
		}

		// ---- 7. Back key and small screens

		// The back key quits from Title, goes Load -> Title and NewGame -> Load at once.
		[Theory]
		[InlineData(TriglavScenes.Title, null)]
		[InlineData(TriglavScenes.Load, TriglavScenes.Title)]
		[InlineData(TriglavScenes.NewGame, TriglavScenes.Load)]
		public void Job7_BackKey_InMenus_QuitsOrGoesBackOneScene(string scene, string to)
		{
			StandIn.LoadScene(scene);
			// The 1.5 s let each menu scene settle before the key is sent.
			StandIn.RunSeconds(1.5f);
			BackKey();
			if (to == null)
			{
				// On Title the back key requests a quit and loads no other scene.
				Assert.True(StandIn.quitRequested);
				return;
			}
			Assert.False(StandIn.quitRequested);
			Driver.WaitForScene(to, 3f);
			Assert.False(Driver.IsSceneLoaded(scene));
		}

		// In the game the back button asks first (the game pauses); cancel goes on playing, OK goes to Load.
		[Fact]
		public void Job7_BackInGame_AsksFirst_CancelResumes_OkGoesToLoad()
		{
			SaveCharacter("Gil", Universe.PlayerClass.Sword);
			OpenLoad();
			Driver.Tap(Assert.Single(Slots()));
			Driver.WaitForScene(TriglavScenes.System, 3f);
			Driver.WaitForField(10f);

			Assert.True(Driver.TapButton("BackButton"));
			var exit = UIExitDialogController.instance;
			var cg = exit.GetComponent<CanvasGroup>();
			Assert.True(exit.isOpen);
			Assert.Equal(1f, cg.alpha);
			Assert.True(exit.messageLoad.activeSelf);
			Assert.False(exit.messageQuit.activeSelf);
			// The exit dialog pauses the game by setting timeScale to 0. The 1 s run that follows
			// shows that System stays loaded while it is open.
			Assert.Equal(0f, Time.timeScale);
			StandIn.RunSeconds(1f);
			Assert.True(Driver.IsSceneLoaded(TriglavScenes.System));

			Assert.True(Driver.Tap(exit.cancelButton));
			Assert.False(exit.isOpen);
			Assert.Equal(0f, cg.alpha);
			// Cancel closes the dialog at once and restores timeScale to 1.
			Assert.Equal(1f, Time.timeScale);

			BackKey();
			Assert.True(exit.isOpen);
			var universe = Universe.instance;   // made on a first call (no scene holds one): it outlives scene loads
			Assert.True(Driver.Tap(exit.okButton));
			// OK restores timeScale to 1 before leaving System, so the Load scene does not start
			// paused.
			Assert.Equal(1f, Time.timeScale);
			Driver.WaitForScene(TriglavScenes.Load, 3f);
			Assert.False(Driver.IsSceneLoaded(TriglavScenes.System));
			Assert.True(universe != null);
		}

		// While the wait cover is open the back key does nothing; closed, it works again.
		[Fact]
		public void Job7_WaitCoverOpenBlocksBackKey_ClosedLetsItThrough()
		{
			OpenLoad();
			var cover = UIWaitCoverController.instance;
			// Setting isOpen directly shows the cover at full alpha at once.
			cover.isOpen = true;
			Assert.True(UIWaitCoverController.checkIsOpen());
			Assert.Equal(1f, cover.GetComponent<CanvasGroup>().alpha);
			BackKey();
			// For 1.5 s the back key is ignored while the cover is open, and Load stays loaded.
			StandIn.RunSeconds(1.5f);
			Assert.True(Driver.IsSceneLoaded(TriglavScenes.Load));

			cover.isOpen = false;
			Assert.False(UIWaitCoverController.checkIsOpen());
			BackKey();
			Driver.WaitForScene(TriglavScenes.Title, 3f);
		}

		[Fact]
		public void Job7_Credits_OpenAndClose()
		{
			StandIn.LoadScene(TriglavScenes.Title);
			// The 1.2 s let the Title settle before the credits button is tapped.
			StandIn.RunSeconds(1.2f);
			var credits = UICreditsController.instance.GetComponent<CanvasGroup>();
			Assert.True(Driver.TapButton("CreditsButton"));
			// The credits fade in over time, so alpha is compared to 3 decimal places after the
			// wait.
			StandIn.RunSeconds(1.5f);
			Assert.Equal(1f, credits.alpha, 3);
			Assert.True(credits.interactable);
			// The CloseButton is searched among inactive children as well, by name.
			var close = UICreditsController.instance.GetComponentsInChildren<Button>(true).Single(b => b.name == "CloseButton");
			Assert.True(Driver.Tap(close));
			// Close hides the credits at once and stops them from blocking raycasts.
			Assert.Equal(0f, credits.alpha);
			Assert.False(credits.blocksRaycasts);
		}

		// The LVL error screen shows the not-installed panel in the saved language; its button quits.
		[Fact]
		public void Job7_LVLError_ShowsNotInstalledInSavedLanguage_QuitButtonQuits()
		{
			Gatekeeper.saveLanguage(SystemLanguage.Japanese);
			StandIn.LoadScene(TriglavScenes.LVLError);
			// One step is enough for the LVL error scene to pick its panel and language.
			StandIn.Step();
			var panel = Driver.Find<Transform>("NotGooglePlayInstall").gameObject;
			Assert.True(panel.activeSelf);
			// Only the not-installed panel is shown. The other three error panels stay off.
			foreach (var other in new[] { "NotLicensed", "ConnectionError", "ServerError" })
				Assert.False(Driver.Find<Transform>(other).gameObject.activeSelf);
			Assert.Equal("Google Playからインストールしてください。", panel.GetComponentInChildren<Text>().text);
			Assert.False(StandIn.quitRequested);
			// The panel's own button requests the quit. Before the tap no quit had been requested.
			Assert.True(Driver.Tap(panel.GetComponentInChildren<Button>()));
			Assert.True(StandIn.quitRequested);
		}
	}
}
