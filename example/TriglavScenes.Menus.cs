// The menu scenes: LVL error screen, Title, Load (character slots) and NewGame.
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace SyvoNo.Triglav.Example
{
	public static partial class TriglavScenes
	{
		// The license error screen: the not-installed panel (in the saved language) and its quit button.
		public static void BuildLVLError()
		{
			// The controller lives on the canvas itself. Each of its four panel fields gets a
			// panel from MakeMessagePanel, so all four start hidden and none is shown here.
			var canvas = MakeCanvas("LVLErrorCanvas");
			var ctrl = canvas.AddComponent<LVLErrorController>();
			// ctrl.doQuit is bound to this one controller instance, so every panel's quit button
			// calls the same method.
			ctrl.notGooglePlayInstall = MakeMessagePanel("NotGooglePlayInstall", canvas,
				"Please install this app from Google Play.", "Google Playからインストールしてください。", ctrl.doQuit);
			ctrl.notLicensed = MakeMessagePanel("NotLicensed", canvas, "This app is not licensed.", "ライセンスがありません。", ctrl.doQuit);
			ctrl.connectionError = MakeMessagePanel("ConnectionError", canvas, "Connection error.", "通信エラーです。", ctrl.doQuit);
			ctrl.serverError = MakeMessagePanel("ServerError", canvas, "Server error.", "サーバーエラーです。", ctrl.doQuit);
		}

		/// <summary>
		/// Builds a stretched panel holding the localized message and a quit button wired to
		/// onQuit, then deactivates the whole panel. It carries no CanvasGroup, so it shows only
		/// when its GameObject is activated, and Driver.CanTouch refuses its button until then.
		/// </summary>
		static GameObject MakeMessagePanel(string name, GameObject parent, string en, string jp, UnityEngine.Events.UnityAction onQuit)
		{
			var go = MakeUI(name, parent);
			MakeLocalizedText("Message", go, en, jp);
			MakeButton("QuitButton", go, onQuit);
			go.SetActive(false);
			return go;
		}

		// Title: start button, the logo (ten quick taps open the debug code panel), credits, back-up tool.
		public static void BuildTitle()
		{
			var canvas = MakeCanvas("TitleCanvas");
			// Patcher gets its own root object outside the canvas. Driver.Find still reaches it,
			// because FindAll walks every root of the loaded scenes.
			Add<Patcher>(new GameObject("Patcher"));
			var title = Add<TitleSceneController>(canvas);
			title.audioMixer = new AudioMixer { name = "AudioMixer" };
			// Names matter to the tests: Driver.TapButton looks a button up by its GameObject
			// name, and the tap reaches onClick through the Button's pointer-click handler.
			MakeButton("StartButton", canvas, title.doLoadScene);
			MakeButton("SyvoNoLogo", canvas, title.onClickSyvoNo);

			// The debug panel starts hidden. The title controller holds its CanvasGroup through
			// debugCodeCanvas, and DebugUIController sits on the same object.
			var debug = MakeCanvasGroup("DebugCode", canvas, false);
			var debugUI = Add<DebugUIController>(debug);
			debugUI.codeInput = MakeInputField("CodeInput", debug);
			// Only onEndEdit is wired here. A code entered with Driver.Type, which sets the text
			// and then invokes onEndEdit, reaches onEndEnterCode once per call.
			debugUI.codeInput.onEndEdit.AddListener(debugUI.onEndEnterCode);
			// Several panels in this scene hold a button named CloseButton. Driver.Find returns
			// the first one in hierarchy order, and that is this one, not the credits' or the
			// back-up tool's.
			MakeButton("CloseButton", debug, debugUI.doClose);
			title.debugCodeCanvas = debug.GetComponent<CanvasGroup>();

			// Credits starts hidden. Its opener, CreditsButton, is made on the canvas outside the
			// group and is bound to the credits controller.
			var credits = MakeCanvasGroup("Credits", canvas, false);
			var creditsCtrl = Add<UICreditsController>(credits);
			MakeText("CreditsText", credits, "Triglav");
			MakeButton("CloseButton", credits, creditsCtrl.doClose);
			MakeButton("CreditsButton", canvas, creditsCtrl.doOpen);

			// The back-up tool is built first so that BackUpButton can be bound to the doOpen of
			// the returned controller.
			var backUp = MakeBackUpTool(canvas);
			MakeButton("BackUpButton", canvas, backUp.doOpen);

			// The cover is made after the panels so it is a later sibling and draws over them in
			// uGUI. It must exist before MakeSceneDialogs, which hands it to the exit dialog.
			title.cover = MakeCover(canvas);
			MakeSceneDialogs(canvas, title.cover);
		}

		// The save-data back-up tool: top, upload and download panels and the result dialog; "interactionBlocker" beside it.
		public static UIBackUpToolController MakeBackUpTool(GameObject canvas)
		{
			// The BackUp holder keeps interactionBlocker and the tool side by side. The blocker
			// starts inactive, and no field here points at it.
			var holder = MakeUI("BackUp", canvas);
			MakeUI("interactionBlocker", holder).SetActive(false);
			var go = MakeCanvasGroup("BackUpTool", holder, false);
			var tool = Add<UIBackUpToolController>(go);

			// Inside the hidden tool, TopPanel starts visible, while the upload, download and
			// message panels start hidden.
			var top = MakeCanvasGroup("TopPanel", go, true);
			tool.topPanel = top.GetComponent<CanvasGroup>();
			// UploadButton, DownloadButton and CloseButton each appear more than once in the tool.
			// The controller's fields hold the upload and download panels' own buttons, while a
			// lookup by name meets the top panel's first.
			MakeButton("UploadButton", top, tool.doOpenUploadPanel);
			MakeButton("DownloadButton", top, tool.doOpenDownloadPanel);
			MakeButton("CloseButton", top, tool.doClose);

			var up = MakeCanvasGroup("UploadPanel", go, false);
			tool.uploadPanel = up.GetComponent<CanvasGroup>();
			// Each panel has its own Email and Password fields under the same names, so only the
			// controller's fields tell them apart.
			tool.upload_email = MakeInputField("Email", up);
			tool.upload_pass = MakeInputField("Password", up);
			tool.upload_button = MakeButton("UploadButton", up, tool.doUpload);
			MakeButton("CloseButton", up, tool.doCloseUploadPanel);

			var down = MakeCanvasGroup("DownloadPanel", go, false);
			tool.downloadPanel = down.GetComponent<CanvasGroup>();
			tool.download_email = MakeInputField("Email", down);
			tool.download_pass = MakeInputField("Password", down);
			tool.download_button = MakeButton("DownloadButton", down, tool.doDownload);
			MakeButton("CloseButton", down, tool.doCloseDownloadPanel);

			// Every message below is an inactive Text inside the hidden dialog, stored as its
			// GameObject. Showing one takes a SetActive, while the dialog itself is shown through
			// its CanvasGroup.
			var dialog = MakeCanvasGroup("MessageDialog", go, false);
			tool.messageDialog = dialog.GetComponent<CanvasGroup>();
			tool.uploadMessage1 = Message(dialog, "UploadMessage1", "Uploaded.");
			tool.downloadMessage1 = Message(dialog, "DownloadMessage1", "Downloaded. The game restarts.");
			tool.errorMessage1 = Message(dialog, "ErrorMessage1", "Error 1");
			tool.errorMessage2 = Message(dialog, "ErrorMessage2", "Error 2");
			tool.errorMessage3 = Message(dialog, "ErrorMessage3", "Error 3");
			tool.errorMessage4 = Message(dialog, "ErrorMessage4", "Error 4");
			tool.errorMessage10 = Message(dialog, "ErrorMessage10", "Error 10");
			tool.errorMessage13 = Message(dialog, "ErrorMessage13", "Error 13");
			tool.errorMessage255 = Message(dialog, "ErrorMessage255", "Error 255");
			tool.uploadErrorMessage5 = Message(dialog, "UploadErrorMessage5", "Upload error 5");
			tool.uploadErrorMessage6 = Message(dialog, "UploadErrorMessage6", "Upload error 6");
			tool.doenloadErrorMessage5 = Message(dialog, "DownloadErrorMessage5", "Download error 5");
			tool.doenloadErrorMessage6 = Message(dialog, "DownloadErrorMessage6", "Download error 6");
			tool.doenloadErrorMessage7 = Message(dialog, "DownloadErrorMessage7", "Download error 7");
			// One OK button serves every message and calls closeMessageDialog.
			MakeButton("OkButton", dialog, tool.closeMessageDialog);
			return tool;
		}

		/// <summary>
		/// Message texts carry only the English string and no UITextChangeByLanguage, unlike
		/// MakeLocalizedText. Each is deactivated once made.
		/// </summary>
		static GameObject Message(GameObject parent, string name, string text)
		{
			var go = MakeText(name, parent, text).gameObject;
			go.SetActive(false);
			return go;
		}

		// Load: three slots (a character's button or an empty-slot button each), the add-slot button and its purchase
		// dialog, the delete / resurrect dialog, the store.
		public static void BuildLoad()
		{
			// The store object is a separate root in the Load scene. Each call adds a new
			// IAP_Manager object, and BuildSystem makes its own through the same call.
			MakeIAPManager();
			var canvas = MakeCanvas("LoadCanvas");
			var load = Add<LoadSceneController>(canvas);
			// MakeDeleteResurrectDialog below makes three more previews with the same names for
			// its own controller, so the scene holds two of each.
			load.swordCharacterPrefabs = MakePreviewPrefab("SwordMasterPreview");
			load.axeCharacterPrefabs = MakePreviewPrefab("AxeMasterPreview");
			load.daggerCharacterPrefabs = MakePreviewPrefab("DaggerMasterPreview");
			load.RIPPrefab = MakePreviewPrefab("RIPPreview");

			var panel = MakeCanvasGroup("CharacterSelectPanel", canvas, true);
			load.characterSelectPanel = panel.GetComponent<CanvasGroup>();
			// Each Slot i holds two buttons, CharacterSlot i and NewCharacterSlot i, and neither
			// gets an onClick listener here. The index in the names lets a test pick a slot, e.g.
			// CharacterSlot0 for the first.
			for (int i = 0; i < 3; i++)
			{
				var slot = MakeUI("Slot" + i, panel);
				var summary = MakeButton("CharacterSlot" + i, slot);
				var hold = Add<UIButtonHoldDownEvent>(summary.gameObject);
				var summaryBtn = Add<UICharacterSummuryButton>(summary.gameObject);
				// The hold event is a private field read by reflection under the name
				// m_onHoldDownDoneEvent. If that name changes, GetField returns null and the build
				// throws. The listener drops its ButtonEventData argument and calls
				// doHolddownSlot.
				SerializedEvent<UnityEventWithButtonEventData>(hold, "m_onHoldDownDoneEvent").AddListener(b => summaryBtn.doHolddownSlot());
				summaryBtn.nameText = MakeText("NameText", summary.gameObject);
				summaryBtn.floorText = MakeText("FloorText", summary.gameObject);
				summaryBtn.playeTimeText = MakeText("PlayTimeText", summary.gameObject);
				MakeUI("CharacterFrame", summary.gameObject);
				// Both buttons of a slot start inactive. Driver.CanTouch refuses inactive objects,
				// so a tap on either fails until one is activated.
				summary.gameObject.SetActive(false);

				var empty = MakeButton("NewCharacterSlot" + i, slot);
				Add<UILoadNewCharacterButton>(empty.gameObject);
				empty.gameObject.SetActive(false);
			}
			// The add-slot button sits on the panel after the three slots.
			load.addCharacterSlotButton = MakeButton("AddCharacterSlotButton", panel, load.onAddCharacterSlotButton);
			load.holdPointer = MakeImage("HoldPointer", canvas);

			// The purchase dialog starts hidden and nests its own hidden response dialog. Cancel
			// and ResponseCloseButton both call doClose.
			var slotAdd = MakeCanvasGroup("CharacterSlotAddDialog", canvas, false);
			var slotAddCtrl = Add<UICharacterSlotAddController>(slotAdd);
			slotAddCtrl.priceText = MakeText("PriceText", slotAdd);
			slotAddCtrl.okButton = MakeButton("OkButton", slotAdd, slotAddCtrl.onStartPurchaseButton);
			MakeButton("CancelButton", slotAdd, slotAddCtrl.doClose);
			var response = MakeCanvasGroup("ResponseDialog", slotAdd, false);
			slotAddCtrl.responseDialog = response.GetComponent<CanvasGroup>();
			// All three response texts stay active inside the response dialog, and the controller
			// receives them as Text fields.
			slotAddCtrl.responceText_complete = MakeLocalizedText("Complete", response, "A character slot was added.", "キャラクター枠を追加しました。");
			slotAddCtrl.responceText_cancel = MakeLocalizedText("Cancel", response, "Purchase cancelled.", "購入をキャンセルしました。");
			slotAddCtrl.responceText_failed = MakeLocalizedText("Failed", response, "Purchase failed.", "購入に失敗しました。");
			MakeButton("ResponseCloseButton", response, slotAddCtrl.doClose);
			// slotPurchaseDialog is the CanvasGroup of the same object that carries slotAddCtrl.
			load.slotPurchaseDialog = slotAdd.GetComponent<CanvasGroup>();

			// The returned controller is not kept in any LoadSceneController field.
			MakeDeleteResurrectDialog(canvas);
			load.cover = MakeCover(canvas);
			// MakeExitDialog puts its controller on a CanvasGroup panel, so GetComponent on the
			// returned controller yields that panel's group.
			load.exitDialog = MakeSceneDialogs(canvas, load.cover).GetComponent<CanvasGroup>();
		}

		// NewGame: three class selectors (0 Sword, 1 Axe, 2 Dagger), each class's info panel, the name panel with its
		// field, OK button and the three error messages.
		public static void BuildNewGame()
		{
			var canvas = MakeCanvas("NewGameCanvas");
			var ng = Add<NewGameSceneController>(canvas);
			ng.firstNavigationText = MakeLocalizedText("FirstNavigation", canvas, "Choose your class.", "クラスを選んでください。");

			// The array order fixes the indexes: selector i opens the name panel with index i, and
			// selected[i] goes to the matching class field.
			var classes = new[] { Universe.PlayerClass.Sword, Universe.PlayerClass.Axe, Universe.PlayerClass.Dagger };
			var selected = new GameObject[classes.Length];
			for (int i = 0; i < classes.Length; i++)
			{
				// The lambda captures this per-iteration copy. Capturing i, which the for loop
				// shares across iterations, would make every selector call openNameInputPanel(3).
				int index = i;
				// Names come from the enum's text, e.g. SwordClassSelector and SwordInfoPanel.
				var selector = MakeButton(classes[i] + "ClassSelector", canvas, () => ng.openNameInputPanel(index));
				// The class fields receive the inactive Selected marker inside each selector, not
				// the selector button.
				selected[i] = MakeUI("Selected", selector.gameObject);
				selected[i].SetActive(false);
				var info = MakeCanvasGroup(classes[i] + "InfoPanel", canvas, false);
				Add<UINewInfoPanel>(info).playerClass = classes[i];
				MakeText("Description", info, classes[i] + " master");
			}
			ng.swordSelector = selected[0];
			ng.axeSelector = selected[1];
			ng.daggerSelector = selected[2];

			var namePanel = MakeCanvasGroup("NameInputPanel", canvas, false);
			ng.nameInputPanel = namePanel.GetComponent<CanvasGroup>();
			// Only onValueChanged is wired on the field. Driver.Type fires it by setting the text
			// and then invokes onEndEdit, which has no listener here. characterLimit caps input at
			// 12 characters.
			var field = MakeInputField("NameInputField", namePanel);
			field.characterLimit = 12;
			field.onValueChanged.AddListener(ng.onValueChangeNameInputField);
			ng.okButton = MakeButton("OkButton", namePanel, ng.onEnterName);
			MakeButton("CancelButton", namePanel, ng.closeNameInputPanel);
			// Unlike Message's inactive texts, these errors are hidden CanvasGroup panels, each
			// holding a localized text, and the controller receives the group.
			ng.errorMessage_empty = ErrorMessage(namePanel, "ErrorMessageEmpty", "Enter a name.", "名前を入力してください。");
			ng.errorMessage_invalid = ErrorMessage(namePanel, "ErrorMessageInvalid", "The name has invalid characters.", "使えない文字が含まれています。");
			ng.errorMessage_used = ErrorMessage(namePanel, "ErrorMessageUsed", "The name is already used.", "その名前は使われています。");

			// The cover is made after the name panel so it is a later sibling, then it is handed
			// to the exit dialog.
			ng.cover = MakeCover(canvas);
			MakeSceneDialogs(canvas, ng.cover);
		}

		static CanvasGroup ErrorMessage(GameObject parent, string name, string en, string jp)
		{
			var go = MakeCanvasGroup(name, parent, false);
			MakeLocalizedText("Text", go, en, jp);
			return go.GetComponent<CanvasGroup>();
		}
	}
}
