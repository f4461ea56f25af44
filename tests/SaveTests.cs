// Issue 3: save data, settings, patches and the backup server, through Gatekeeper, Universe, Patcher (Title scene),
// the Title scene's back-up tool and debug code panel, against the backup server stand-in run in this process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BackupServer;
using SyvoNo.Triglav.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SyvoNo.Triglav.Tests
{
	/// <summary>
	/// xUnit builds a new instance for every test, so each fact gets its own Server and its own
	/// host mapping. The explicit Dispose stops that server and drops the mapping before calling
	/// the inherited Dispose.
	/// </summary>
	public class SaveTests : GameTest, IDisposable
	{
		/// <summary>
		/// lockKey is the PlayerPrefs key that the upload-lock rule test reads and overwrites as a
		/// date string. storageKey is the key whose decrypted value the storage and backup tests
		/// inspect.
		/// </summary>
		const string lockKey = "K8hCIMVHToIUPbNU", storageKey = "Common_PlayerSharedStorage";
		readonly Server server = new Server();

		public SaveTests()
		{
			// The port is not fixed. The mapping below reads the one the started server reports in
			// server.port.
			server.Start(0);
			// This entry points the host name savedata.example at this process's server, so the
			// back-up tool's upload and download requests reach it.
			StandIn.hostMap["savedata.example"] = "127.0.0.1:" + server.port;
		}

		void IDisposable.Dispose()
		{
			// The host entry is removed after the server stops, so a later test cannot resolve the
			// name to a port that is no longer listening.
			server.Stop();
			StandIn.hostMap.Remove("savedata.example");
			Dispose();
		}

		// ---- helpers

		// A new run of the game on the same PlayerPrefs folder.
		static void Restart()
		{
			// PlayerPrefs are not touched. Only in-memory game state is cleared, so every assert
			// after a Restart reads what was persisted rather than what the previous run held in
			// statics.
			StandIn.Reset();
			ResetGameStatics();
			TriglavScenes.Register();
		}

		// As NewGameSceneController makes a character.
		static CharacterSaveData NewCharacter(string name, Universe.PlayerClass playerClass)
		{
			// The summary uses floor01 and zero counters. The data is stamped with
			// Application.version, so the Title patcher sees these characters as saved by the
			// current version.
			var sum = new CharacterSummary(name, playerClass, "floor01", 0, 0, 0, 0, 0, 0.0f);
			var csd = new CharacterSaveData(Application.version, sum.id, name, playerClass);
			// The summary is saved before the data, in the same order the NewGame scene uses.
			Gatekeeper.saveCharacterSummary(sum);
			Gatekeeper.saveCharacterData(csd);
			return csd;
		}

		// A stored value opened the way Gatekeeper stores it: 40-char session key, then AES of the JSON.
		static string Decrypted(string key)
		{
			var stored = PlayerPrefs.GetString(key);
			// GetRawConstantValue works only on a const field, so this reads the literal commonKey
			// that Gatekeeper encrypts with. No Gatekeeper instance is needed.
			var common = (string)typeof(Gatekeeper).GetField("commonKey", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();
			// The first sessionKeyLength characters give the IV through makeIV(…, 16), and the
			// remainder is the ciphertext. For example, a stored string of 40 + n characters
			// splits into a 40-char key and n characters of cipher text.
			return RijndaelDataConverter.DecryptAES256(common,
				RijndaelDataConverter.makeIV(stored.Substring(0, Gatekeeper.sessionKeyLength), 16), stored.Substring(Gatekeeper.sessionKeyLength));
		}

		static TitleSceneController LoadTitle(PatchDataSet[] patches = null)
		{
			StandIn.LoadScene(TriglavScenes.Title);
			// The list is swapped in right after LoadScene and before RunUntil steps the scene, so
			// the Title's patch pass works on these patches and not the scene's own.
			if (patches != null) Patcher.instance.patchList = patches;   // as the scene's Patcher holds them
			var title = TitleSceneController.instance;
			// The cover fading to zero marks the Title as ready to take taps.
			Driver.RunUntil(() => title.cover.alpha <= 0f, "the title");
			return title;
		}

		static UIBackUpToolController OpenBackUpTool()
		{
			LoadTitle();
			// The assert fails the test if the BackUpButton tap did not land, rather than
			// returning a tool that never opened.
			Assert.True(Driver.TapButton("BackUpButton"));
			return UIBackUpToolController.instance;
		}

		static void Tap(UIBackUpToolController tool, string path)
		{
			// Transform.Find returns null for an unknown path, so a mistyped path throws here
			// instead of silently tapping nothing.
			Assert.True(Driver.Tap(tool.transform.Find(path).gameObject), "tap " + path);
		}

		// Fills the panel's form and taps its button; the message the dialog shows, or null when none opens.
		static GameObject Send(UIBackUpToolController tool, bool upload, string email, string pass)
		{
			// The top-panel tab is tapped first, so the fields typed into next belong to the
			// visible upload or download panel.
			Tap(tool, upload ? "TopPanel/UploadButton" : "TopPanel/DownloadButton");
			Driver.Type(upload ? tool.upload_email : tool.download_email, email);
			Driver.Type(upload ? tool.upload_pass : tool.download_pass, pass);
			Assert.True(Driver.Tap(upload ? tool.upload_button : tool.download_button));
			// The wait is bounded at 300. When the dialog never fades in, the caller receives
			// null, and comparing that with an expected message fails the test.
			if (!StandIn.RunUntil(() => tool.messageDialog.alpha > 0f, 300)) return null;
			// GetComponentsInChildren(true) also returns inactive texts, and the activeSelf filter
			// keeps only the message switched on. Tests then compare that GameObject with the
			// tool's message fields, such as uploadMessage1 or errorMessage4.
			var shown = tool.messageDialog.GetComponentsInChildren<Text>(true).Where(t => t.gameObject.activeSelf).ToList();
			Assert.Single(shown);
			return shown[0].gameObject;
		}

		static PatchDataSet Patch(string id, string version, int bit)
		{
			// This builds one flag entry at index 0 with mask 1 << bit, and sets the matching
			// useBit flag only for bits 0, 3 and 5. For example, bit 3 gives mask 8 with useBit3
			// true.
			return new PatchDataSet { patchID = id, version = version, list = new[] { new FlagController_FlagDataSet(0, 1 << bit) { useBit0 = bit == 0, useBit3 = bit == 3, useBit5 = bit == 5 } } };
		}

		static bool Flag(string characterID, int bit)
		{
			// The BitArray is sized to FlagController.flags.Length. The flags are decoded from the
			// stored character data, so the result reflects what the patcher actually saved.
			var bits = new System.Collections.BitArray(FlagController.flags.Length);
			FlagController.convertStrToBitArray(Gatekeeper.loadCharacterData(characterID).flagData, bits);
			return bits[bit];
		}

		// ---- the jobs

		[Fact]
		public void Job1_CharactersKeptAcrossRunsEncrypted_AndRemoved()
		{
			var alice = NewCharacter("Alice", Universe.PlayerClass.Sword);
			var bob = NewCharacter("Bob", Universe.PlayerClass.Dagger);
			// Only the data is saved again. The summary check after the restart expects
			// saveCharacterData to carry experience 42 into Bob's summary as well.
			bob.experience = 42;
			Gatekeeper.saveCharacterData(bob);

			Restart();
			// The keys are sorted before comparing, because the summary dictionary gives no order.
			Assert.Equal(new[] { "Alice", "Bob" }, Gatekeeper.loadCharactersSummury().characters.Keys.OrderBy(k => k));
			Assert.Equal(42, Gatekeeper.loadCharacterSummary("Bob").experience);
			var data = Gatekeeper.loadCharacterData(Gatekeeper.loadCharacterSummary("Alice").id);
			Assert.Equal("Alice", data.name);
			Assert.Equal(Universe.PlayerClass.Sword, data.playerClass);
			// A new Sword character's first item must be the first entry of
			// SwordMasterInitial.items.
			Assert.Equal(SwordMasterInitial.items[0], data.items[0]);
			// The character name must not appear in plain text anywhere in the PlayerPrefs file.
			Assert.DoesNotContain("Alice", File.ReadAllText(Path.Combine(prefsDir, "playerprefs.json")));

			Assert.True(Gatekeeper.removeCharacter("Alice"));
			Restart();
			// After removal and a fresh run, both the summary and the data are gone, while Bob's
			// data is untouched.
			Assert.Null(Gatekeeper.loadCharacterSummary("Alice"));
			Assert.Null(Gatekeeper.loadCharacterData(alice.id));
			Assert.Equal(Universe.PlayerClass.Dagger, Gatekeeper.loadCharacterData(bob.id).playerClass);
		}

		[Fact]
		public void Job2_CommonStatusStartsAt1_15_0_AndUpdatesPersist()
		{
			// With nothing saved, the defaults are 1 character slot, 15 storage slots and 0 gems.
			Assert.Equal(new[] { 1, 15, 0 }, new[] { Universe.getCharacterSlotCount(), Universe.getStorageSlotCount(), Universe.getGemCount() });
			Universe.updateCharacterSlotCount(2);
			Universe.updateStorageSlotCount(25);
			Universe.updateGemCount(7);

			Restart();
			Assert.Equal(new[] { 2, 25, 7 }, new[] { Universe.getCharacterSlotCount(), Universe.getStorageSlotCount(), Universe.getGemCount() });
		}

		[Fact]
		public void Job3_SettingsSavedAndReadBack_LanguageFromSystemTheFirstTime()
		{
			// The system language is set before the first Title load, when no language is saved
			// yet, so the Title takes Japanese from it.
			Application.systemLanguage = SystemLanguage.Japanese;
			LoadTitle();
			Assert.Equal(SystemLanguage.Japanese, Universe.Language);
			Gatekeeper.savePlayerAutoHeal(false);
			Gatekeeper.savePlayerAutoTarget(false);
			Gatekeeper.saveMasterVolume(-5f);
			Gatekeeper.saveBGMVolume(-20f);
			Gatekeeper.saveSEVolume(-3f);

			Restart();   // the system language is English again: the saved choice stays
			var title = LoadTitle();
			Assert.Equal(SystemLanguage.Japanese, Universe.Language);
			Assert.False(Gatekeeper.loadPlayerAutoHeal());
			Assert.False(Gatekeeper.loadPlayerAutoTarget());
			float master, bgm, se;
			// The Title applies the saved volumes to its mixer when it loads, so reading the mixer
			// back checks both the saving and the applying.
			title.audioMixer.GetFloat("MasterVolume", out master);
			title.audioMixer.GetFloat("BGMVolume", out bgm);
			title.audioMixer.GetFloat("SEVolume", out se);
			Assert.Equal(new[] { -5f, -20f, -3f }, new[] { master, bgm, se });
		}

		[Fact]
		public void Job4_SharedStorageKeepsItemsForEveryCharacter()
		{
			NewCharacter("Alice", Universe.PlayerClass.Sword);
			var bob = NewCharacter("Bob", Universe.PlayerClass.Axe);
			// The storage is written once, before any character is loaded. Reading it back while
			// Bob is the current character shows that the storage is shared rather than kept per
			// character.
			Gatekeeper.saveStorageItems(new List<StorageDataSet> { new StorageDataSet { itemID = "x01_150" }, new StorageDataSet { itemID = "sword01_100" } });

			Restart();
			Universe.currentCharacterSaveData = Gatekeeper.loadCharacterData(bob.id);
			StandIn.LoadScene(TriglavScenes.System);
			// The System scene is booted and the field awaited before loadStorageItems is called,
			// so the items are read in a running game.
			Driver.WaitForField();
			var list = new List<StorageDataSet>();
			Gatekeeper.loadStorageItems(list);
			// The loaded list is compared after sorting. The raw stored value, checked next, must
			// be a plain JSON array of item IDs in the order they were saved.
			Assert.Equal(new[] { "sword01_100", "x01_150" }, list.Select(s => s.itemID).OrderBy(s => s));
			Assert.Equal(new[] { "x01_150", "sword01_100" }, System.Text.Json.JsonSerializer.Deserialize<string[]>(Decrypted(storageKey)));   // strict JSON
		}

		[Fact]
		public void Job5_TitlePatchesOnlyCharactersSavedByOlderVersions()
		{
			var current = NewCharacter("Current", Universe.PlayerClass.Sword);
			var old = NewCharacter("Old", Universe.PlayerClass.Axe);
			// loadCharacterSummary returns the held summary object. Changing its version and then
			// calling saveCharactersSummury writes the change without a separate save of that one
			// summary.
			Gatekeeper.loadCharacterSummary("Old").lastUpdateDataVersion = "0.9.0";   // last saved by 0.9.0
			Gatekeeper.saveCharactersSummury();

			Restart();
			LoadTitle(new[] { Patch("p1", "1.0.0", 3) });
			// Old, last saved by 0.9.0, receives the 1.0.0 patch's bit 3. Current was saved with
			// Application.version, so this assert expects that version not to be older than 1.0.0.
			Assert.True(Flag(old.id, 3));
			Assert.False(Flag(current.id, 3));
		}

		[Fact]
		public void Job6_BackupUploadThenDownloadReplacesLocalSavesAndReboots()
		{
			var alice = NewCharacter("Alice", Universe.PlayerClass.Sword);
			Universe.updateGemCount(Universe.getGemCount() + 5);
			Gatekeeper.saveStorageItems(new List<StorageDataSet> { new StorageDataSet { itemID = "x01_150" } });
			var tool = OpenBackUpTool();
			Assert.Equal(tool.uploadMessage1, Send(tool, true, "alice@mail.example", "secret"));
			// A successful upload sets the seven-day upload lock at once.
			Assert.False(Gatekeeper.checkEnableBackupNextUpload());
			Tap(tool, "MessageDialog/OkButton");
			// OK closes the message dialog immediately, with no fade left to wait for.
			Assert.Equal(0f, tool.messageDialog.alpha);

			// the local saves change after the backup
			Gatekeeper.removeCharacter("Alice");
			NewCharacter("Bob", Universe.PlayerClass.Axe);
			Universe.updateGemCount(0);
			Gatekeeper.saveStorageItems(new List<StorageDataSet>());

			// The download uses the same email and password as the upload, so the server returns
			// the backup made before the local changes.
			Assert.Equal(tool.downloadMessage1, Send(tool, false, "alice@mail.example", "secret"));
			var title = TitleSceneController.instance;
			Tap(tool, "MessageDialog/OkButton");
			// The reload shows up as a new, non-null TitleSceneController instance. The old
			// reference is kept to tell the two apart.
			Driver.RunUntil(() => TitleSceneController.instance != title && TitleSceneController.instance != null, "the Title scene reloaded");

			// Bob, made after the backup, is gone: the download replaces the local character list
			// rather than merging into it.
			Assert.Equal(new[] { "Alice" }, Gatekeeper.loadCharactersSummury().characters.Keys);
			Assert.Equal("Alice", Gatekeeper.loadCharacterData(alice.id).name);
			Assert.Equal(5, Gatekeeper.loadUserCommonStatus().gemCount);
			Assert.Equal(5, Universe.getGemCount());   // Universe reads the downloaded status again
			Assert.Contains("x01_150", Decrypted(storageKey));
		}

		[Fact]
		public void Job6_DebugCodeUploadunblockLiftsTheUploadLock()
		{
			var tool = OpenBackUpTool();
			Assert.Equal(tool.uploadMessage1, Send(tool, true, "alice@mail.example", "secret"));
			Tap(tool, "MessageDialog/OkButton");
			Tap(tool, "TopPanel/UploadButton");
			// The upload lock shows as a disabled upload button when the panel is reopened.
			Assert.False(tool.upload_button.interactable);
			Tap(tool, "UploadPanel/CloseButton");

			// Ten logo taps with a step after each open the Title's debug code panel.
			for (int i = 0; i < 10; i++) { Assert.True(Driver.TapButton("SyvoNoLogo")); StandIn.Step(); }
			var debug = Driver.Find<DebugUIController>("DebugCode");
			Assert.True(Driver.CanTouch(debug.codeInput.gameObject));
			Driver.Type(debug.codeInput, "uploadunblock");
			// Entering the code closes the panel and empties the input field, checked through the
			// canvas alpha and the field's text.
			Assert.Equal(0f, TitleSceneController.instance.debugCodeCanvas.alpha);
			Assert.Equal(string.Empty, debug.codeInput.text);

			Tap(tool, "TopPanel/UploadButton");
			// Reopening the upload panel after the code shows the lock lifted.
			Assert.True(tool.upload_button.interactable);
		}

		[Fact]
		public void Job7_FirstInstallVersionKept_GLVLReadBackAfterItsTimestamp()
		{
			Gatekeeper.checkFirstInstallVersion();
			// The first call records Application.version. The next call keeps an existing value,
			// so the forced 0.9.0 survives it.
			Assert.Equal(Application.version, PlayerPrefs.GetString(Gatekeeper.FirstInstallVersionKeyName));
			PlayerPrefs.SetString(Gatekeeper.FirstInstallVersionKeyName, "0.9.0");
			Gatekeeper.checkFirstInstallVersion();
			Assert.Equal("0.9.0", PlayerPrefs.GetString(Gatekeeper.FirstInstallVersionKeyName));

			var vt = DateTime.Now.AddDays(3);
			// The first timestamp is a minute in the past, so loadGLVL returns the data. The rule
			// test below puts it an hour ahead and gets null.
			Gatekeeper.saveGLVL(DateTime.Now.AddMinutes(-1), vt, vt.AddDays(1), 256);
			Restart();
			GoogleLVLSaveDataSet glvl;
			Gatekeeper.loadGLVL(out glvl);
			Assert.Equal(256, glvl.GR);
			// VT must come back equal to the DateTime it was saved with, after a restart.
			Assert.Equal(vt, glvl.VT);
		}

		// ---- the rules these rest on

		[Fact]
		public void Rule_SavesAreAESWithASessionKey_NotPlainJson()
		{
			NewCharacter("Alice", Universe.PlayerClass.Sword);
			var first = PlayerPrefs.GetString("SyvoNo_Triglav_CharactersSummary");
			Gatekeeper.saveCharactersSummury();
			var second = PlayerPrefs.GetString("SyvoNo_Triglav_CharactersSummary");

			// An encrypted value never contains the opening brace that the JSON form would start
			// with.
			Assert.DoesNotContain("{", first);
			// Saving the same summary again draws a new session key, so both the 40-char prefix
			// and the ciphertext differ between the two saves.
			Assert.NotEqual(first.Substring(0, Gatekeeper.sessionKeyLength), second.Substring(0, Gatekeeper.sessionKeyLength));
			Assert.NotEqual(first.Substring(Gatekeeper.sessionKeyLength), second.Substring(Gatekeeper.sessionKeyLength));
			Assert.Contains("\"Alice\"", Decrypted("SyvoNo_Triglav_CharactersSummary"));
		}

		[Fact]
		public void Rule_PatchIdAppliedOnlyOnce()
		{
			var old = NewCharacter("Old", Universe.PlayerClass.Axe);
			Gatekeeper.loadCharacterSummary("Old").lastUpdateDataVersion = "0.9.0";
			Gatekeeper.saveCharactersSummury();
			Restart();
			LoadTitle(new[] { Patch("p1", "1.0.0", 3) });
			Assert.True(Flag(old.id, 3));
			// The applied patch IDs are kept under their own key as a plain JSON string array.
			Assert.Equal(new[] { "p1" }, System.Text.Json.JsonSerializer.Deserialize<string[]>(Decrypted("SyvoNo_Triglav_Patched")));   // strict JSON

			var data = Gatekeeper.loadCharacterData(old.id);   // the player's game clears the patched flag
			// new string[8] clears every flag, including bit 3 that p1 had set.
			data.flagData = new string[8];
			Gatekeeper.saveCharacterData(data, true);

			Restart();
			LoadTitle(new[] { Patch("p1", "1.0.0", 3), Patch("p2", "1.0.0", 5) });
			// p1 is already recorded as applied, so the second Title run leaves bit 3 cleared and
			// applies only the new p2, which sets bit 5.
			Assert.False(Flag(old.id, 3));
			Assert.True(Flag(old.id, 5));
		}

		[Fact]
		public void Rule_UploadLockLastsSevenDays_ExpiredLockIsCleared()
		{
			Gatekeeper.saveBackupNextEnableUploadDateTime();
			Assert.False(Gatekeeper.checkEnableBackupNextUpload());
			var until = DateTime.Parse(PlayerPrefs.GetString(lockKey));
			// The lock is stored as a parseable date string close to now plus seven days. The
			// one-minute window absorbs the time the call takes.
			Assert.InRange(until, DateTime.Now.AddDays(7).AddMinutes(-1), DateTime.Now.AddDays(7));

			// A lock that expired a minute ago makes the check pass, and the check also removes
			// the key.
			PlayerPrefs.SetString(lockKey, DateTime.Now.AddMinutes(-1).ToString("G"));
			Assert.True(Gatekeeper.checkEnableBackupNextUpload());
			Assert.False(PlayerPrefs.HasKey(lockKey));
		}

		[Fact]
		public void Rule_GLVLNotReturnedBeforeItsTimestamp()
		{
			Gatekeeper.saveGLVL(DateTime.Now.AddHours(1), DateTime.Now, DateTime.Now, 256);
			GoogleLVLSaveDataSet glvl;
			Gatekeeper.loadGLVL(out glvl);
			// A GLVL record whose timestamp is still an hour ahead is not returned: glvl is left
			// null.
			Assert.Null(glvl);
		}

		[Fact]
		public void Rule_DownloadWrongPasswordShowsError1_KeepsLocalSaves()
		{
			var tool = OpenBackUpTool();
			Assert.Equal(tool.uploadMessage1, Send(tool, true, "alice@mail.example", "secret"));
			Tap(tool, "MessageDialog/OkButton");
			NewCharacter("Bob", Universe.PlayerClass.Axe);

			Assert.Equal(tool.errorMessage1, Send(tool, false, "alice@mail.example", "wrong"));
			// After a wrong-password download the form stays usable, and Bob, created after the
			// upload, is still stored, so nothing was replaced.
			Assert.True(tool.download_button.interactable);
			Tap(tool, "MessageDialog/OkButton");
			Assert.Equal(0f, tool.messageDialog.alpha);
			Assert.NotNull(Gatekeeper.loadCharacterSummary("Bob"));
		}

		[Fact]
		public void Rule_UploadUnderAnotherPasswordShowsError2_AndDoesNotLock()
		{
			var tool = OpenBackUpTool();
			Assert.Equal(tool.uploadMessage1, Send(tool, true, "alice@mail.example", "secret"));
			Tap(tool, "MessageDialog/OkButton");
			// The lock from the first upload is removed, so the second upload actually reaches the
			// server.
			Gatekeeper.deleteBackupNextEnableUploadDateTime();

			Assert.Equal(tool.errorMessage2, Send(tool, true, "alice@mail.example", "other"));
			// A rejected upload under another password leaves the button enabled and sets no lock.
			Assert.True(tool.upload_button.interactable);
			Assert.True(Gatekeeper.checkEnableBackupNextUpload());
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void Rule_EmptyPasswordIsAFormatErrorShowingError4(bool upload)
		{
			var tool = OpenBackUpTool();
			// An empty password in either panel shows errorMessage4 and leaves that panel's button
			// not interactable.
			Assert.Equal(tool.errorMessage4, Send(tool, upload, "alice@mail.example", ""));
			Assert.False((upload ? tool.upload_button : tool.download_button).interactable);
			Assert.True(Gatekeeper.checkEnableBackupNextUpload());
		}

		[Fact]
		public void Rule_SaveDataOver1_5MBShowsUploadError5()
		{
			// One item ID of 1200 × 1024 = 1,228,800 characters makes the save data large enough
			// to trigger the size error before any lock is set.
			Gatekeeper.saveStorageItems(new List<StorageDataSet> { new StorageDataSet { itemID = new string('x', 1200 * 1024) } });
			var tool = OpenBackUpTool();
			Assert.Equal(tool.uploadErrorMessage5, Send(tool, true, "alice@mail.example", "secret"));
			Assert.True(Gatekeeper.checkEnableBackupNextUpload());
		}

		[Fact]
		public void Rule_ServerUnreachableShowsError13()
		{
			// The server is stopped before the tool opens, so the upload finds nothing listening
			// at the mapped port.
			server.Stop();
			var tool = OpenBackUpTool();
			Assert.Equal(tool.errorMessage13, Send(tool, true, "alice@mail.example", "secret"));
			Assert.True(Gatekeeper.checkEnableBackupNextUpload());
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void Rule_InvalidEmailSendsNothing_ShowsError4AndFreesTheForm(bool upload)
		{
			var tool = OpenBackUpTool();
			Assert.Equal(tool.errorMessage4, Send(tool, upload, "not-an-email", "secret"));
			// The interaction blocker must be hidden again after the error, so the form can be
			// used at once.
			Assert.False(tool.transform.parent.Find("interactionBlocker").gameObject.activeSelf);
			Assert.True((upload ? tool.upload_button : tool.download_button).interactable);

			// resultCode starts at 1 as a marker. The wait ends when the download coroutine writes
			// its own code, here -1.
			var result = new BackupResultData { resultCode = 1 };
			// The coroutine runs on the tool's MonoBehaviour, which keeps stepping while
			// Driver.RunUntil runs the frames.
			tool.StartCoroutine(Gatekeeper.downloadSavedDatas("not-an-email", "secret", result));
			Driver.RunUntil(() => result.resultCode != 1, "the download's answer");
			Assert.Equal(-1, result.resultCode);   // the server holds nothing under it
		}
	}
}
