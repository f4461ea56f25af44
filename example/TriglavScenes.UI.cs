// UI pieces shared by the scene builders: canvas, panels, texts, buttons, toggles, input fields, and the dialogs
// every scene carries (exit dialog, wait cover, back button, fade cover). State only: nothing is drawn.
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SyvoNo.Triglav.Example
{
	public static partial class TriglavScenes
	{
		// A screen-space canvas the size of the screen (so screen points and its rects agree), scaled 1:1.
		public static GameObject MakeCanvas(string name)
		{
			var go = new GameObject(name, typeof(RectTransform));
			var rt = (RectTransform)go.transform;
			rt.sizeDelta = new Vector2(Screen.width, Screen.height);
			rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
			go.layer = LayerMask.NameToLayer("UI");
			go.AddComponent<Canvas>();
			go.AddComponent<CanvasScaler>().referenceResolution = new Vector2(Screen.width, Screen.height);
			return go;
		}

		// A UI object stretched over its parent.
		public static GameObject MakeUI(string name, GameObject parent)
		{
			var go = new GameObject(name, typeof(RectTransform));
			go.layer = LayerMask.NameToLayer("UI");
			var rt = (RectTransform)go.transform;
			rt.SetParent(parent.transform, false);
			rt.anchorMin = Vector2.zero;
			rt.anchorMax = Vector2.one;
			rt.sizeDelta = Vector2.zero;
			rt.anchoredPosition = Vector2.zero;
			return go;
		}

		// A panel with a CanvasGroup, shown or hidden as CommonHelper.setEnableCanvasGroup does.
		public static GameObject MakeCanvasGroup(string name, GameObject parent, bool visible)
		{
			var go = MakeUI(name, parent);
			CommonHelper.setEnableCanvasGroup(go.AddComponent<CanvasGroup>(), visible);
			return go;
		}

		public static Text MakeText(string name, GameObject parent, string text = "")
		{
			var t = MakeUI(name, parent).AddComponent<Text>();
			t.text = text;
			return t;
		}

		// A text that follows Universe.Language (UITextChangeByLanguage).
		public static Text MakeLocalizedText(string name, GameObject parent, string en, string jp)
		{
			var t = MakeText(name, parent);
			var change = Add<UITextChangeByLanguage>(t.gameObject);
			change.en = en;
			change.jp = jp;
			return t;
		}

		public static Image MakeImage(string name, GameObject parent, Sprite sprite = null)
		{
			var img = MakeUI(name, parent).AddComponent<Image>();
			img.sprite = sprite;
			return img;
		}

		// A button; onClick gets the listener as the Inspector would wire it (none for buttons whose controller adds its own).
		public static Button MakeButton(string name, GameObject parent, UnityAction onClick = null)
		{
			var go = MakeUI(name, parent);
			go.AddComponent<Image>();
			var b = go.AddComponent<Button>();
			if (onClick != null) b.onClick.AddListener(onClick);
			return b;
		}

		// A toggle with the game's UIToggleButtonEvent (pointer down/up, move and change events).
		public static Toggle MakeToggle(string name, GameObject parent)
		{
			var go = MakeUI(name, parent);
			go.AddComponent<Image>();
			var t = go.AddComponent<Toggle>();
			Add<UIToggleButtonEvent>(go);
			return t;
		}

		public static InputField MakeInputField(string name, GameObject parent)
		{
			var go = MakeUI(name, parent);
			go.AddComponent<Image>();
			var f = go.AddComponent<InputField>();
			MakeText("Text", go);
			return f;
		}

		// A private [SerializeField] UnityEvent of a component, to wire as the Inspector would.
		public static T SerializedEvent<T>(Component c, string fieldName) where T : class
		{
			var f = c.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return (T)f.GetValue(c);
		}

		// The fade cover of a menu scene: opaque at start, the scene controller fades it out.
		public static CanvasGroup MakeCover(GameObject canvas)
		{
			return MakeCanvasGroup("Cover", canvas, true).GetComponent<CanvasGroup>();
		}

		// The back-key dialog (its controller wires its own OK/Cancel buttons).
		public static UIExitDialogController MakeExitDialog(GameObject canvas, CanvasGroup cover)
		{
			var go = MakeCanvasGroup("ExitDialog", canvas, false);
			var ctrl = Add<UIExitDialogController>(go);
			ctrl.cover = cover;
			ctrl.messageQuit = MakeLocalizedText("MessageQuit", go, "Quit the game?", "ゲームを終了しますか？").gameObject;
			ctrl.messageLoad = MakeLocalizedText("MessageLoad", go, "Back to the character select?", "キャラクター選択に戻りますか？").gameObject;
			ctrl.messageTitle = MakeLocalizedText("MessageTitle", go, "Back to the title?", "タイトルに戻りますか？").gameObject;
			ctrl.okButton = MakeButton("OkButton", go);
			ctrl.cancelButton = MakeButton("CancelButton", go);
			return ctrl;
		}

		public static UIWaitCoverController MakeWaitCover(GameObject canvas)
		{
			return Add<UIWaitCoverController>(MakeCanvasGroup("WaitCover", canvas, false));
		}

		public static Button MakeBackButton(GameObject canvas)
		{
			var b = MakeButton("BackButton", canvas);
			b.onClick.AddListener(Add<UIBackButtonController>(b.gameObject).doBack);
			return b;
		}

		// Exit dialog, wait cover and back button, as each scene has them.
		public static UIExitDialogController MakeSceneDialogs(GameObject canvas, CanvasGroup cover)
		{
			MakeBackButton(canvas);
			MakeWaitCover(canvas);
			return MakeExitDialog(canvas, cover);
		}

		// A character preview for the menus (instantiated into a slot's CharacterFrame).
		public static GameObject MakePreviewPrefab(string name)
		{
			var go = Template(name, true);
			go.AddComponent<Image>().sprite = BlankSprite(name, 24, 32);
			return go;
		}

		// The delete / resurrect dialog (Load scene, and the field's dead cover).
		public static UICharacterDeleteResurrectController MakeDeleteResurrectDialog(GameObject canvas)
		{
			var go = MakeCanvasGroup("CharacterDeleteResurrectDialog", canvas, false);
			var d = Add<UICharacterDeleteResurrectController>(go);
			d.swordCharacterPrefabs = MakePreviewPrefab("SwordMasterPreview");
			d.axeCharacterPrefabs = MakePreviewPrefab("AxeMasterPreview");
			d.daggerCharacterPrefabs = MakePreviewPrefab("DaggerMasterPreview");
			d.characterFrame = MakeUI("CharacterFrame", go).transform;
			d.characterNameText = MakeText("NameText", go);
			d.lastFloorText = MakeText("LastFloorText", go);
			d.expText = MakeText("ExpText", go);
			d.goldText = MakeText("GoldText", go);
			d.killText = MakeText("KillText", go);
			d.resurrectPriceText = MakeText("ResurrectPriceText", go);
			d.resurrectByMoneyButton = MakeButton("ResurrectByMoneyButton", go, d.onResurrectByMoneyButton);
			d.deleteButton = MakeButton("DeleteButton", go, d.onDeleteCharacterButton);
			d.quitButton = MakeButton("QuitButton", go, d.onQuit);
			MakeButton("CloseButton", go, d.doClose);
			var response = MakeCanvasGroup("ResponseDialog", go, false);
			d.responseDialog = response.GetComponent<CanvasGroup>();
			d.responceText_complete = MakeLocalizedText("Complete", response, "Resurrected.", "復活しました。");
			d.responceText_cancel = MakeLocalizedText("Cancel", response, "Purchase cancelled.", "購入をキャンセルしました。");
			d.responceText_failed = MakeLocalizedText("Failed", response, "Purchase failed.", "購入に失敗しました。");
			MakeButton("ResponseCloseButton", response, d.doClose);
			return d;
		}

		public static IAP_Manager MakeIAPManager()
		{
			return Add<IAP_Manager>(new GameObject("IAP_Manager"));
		}
	}
}
