/*
 * Runs the backup screen, where the player uploads saved data to a server or downloads it back
 * using an email and password. A top panel leads to separate upload and download panels, and
 * opening one hides the top panel. Each send first blocks interaction and checks the input. A
 * coroutine then waits for the Gatekeeper call to fill a result code. The code picks one message
 * to show in a shared dialog and decides whether the inputs stay usable. After a successful
 * download, closing the dialog restarts the title scene instead of just hiding it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
    public class UIBackUpToolController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it refers to the most recently awoken controller and stays null until
        /// one has awoken.
        /// </summary>
        static UIBackUpToolController _instance;

        public CanvasGroup topPanel;
        public CanvasGroup uploadPanel;
        public CanvasGroup downloadPanel;

        public InputField upload_email;
        public InputField upload_pass;
        public Button upload_button;

        public InputField download_email;
        public InputField download_pass;
        public Button download_button;

        /// <summary>
        /// The dialog shows one message object at a time: openMessageDialog hides all of them, and
        /// the caller then activates the one that matches the result.
        /// </summary>
        public CanvasGroup messageDialog;
        public GameObject uploadMessage1;
        public GameObject downloadMessage1;
        public GameObject errorMessage13;
        public GameObject errorMessage10;
        public GameObject errorMessage1;
        public GameObject errorMessage2;
        public GameObject errorMessage3;
        public GameObject errorMessage4;
        public GameObject errorMessage255;
        public GameObject uploadErrorMessage5;
        public GameObject uploadErrorMessage6;
        public GameObject doenloadErrorMessage5;
        public GameObject doenloadErrorMessage6;
        public GameObject doenloadErrorMessage7;

        /// <summary>
        /// A sibling object that is activated to swallow input while a request is running, and
        /// deactivated once a result or an input error has been shown.
        /// </summary>
        GameObject interactionBlocker;
        const string interactionBlockerName = "interactionBlocker";
        /// <summary>
        /// Set only by a successful download; from then on closeMessageDialog reboots the title
        /// scene instead of closing the dialog.
        /// </summary>
        bool isReboot = false;

        public static UIBackUpToolController instance
        {
            get
            {
                return _instance;
            }
        }

        void Awake()
        {
            _instance = this;
            // init resolves the interaction blocker here, before any button handler can call
            // setInteractionBlocker.
            init();
        }

        public void doOpen()
        {
            visible();
        }

        public void doClose()
        {
            invisible();
        }

        public void visible()
        {
            CanvasGroup cg = this.GetComponent<CanvasGroup>();
            CommonHelper.setEnableCanvasGroup(cg, true);
        }
        public void invisible()
        {
            CanvasGroup cg = this.GetComponent<CanvasGroup>();
            CommonHelper.setEnableCanvasGroup(cg, false);
        }

        private void init()
        {
            // Looks up the blocker by name among the parent's children. Transform.Find returns
            // null when no child has that name, so the parent must have a child named
            // "interactionBlocker" or Awake throws.
            interactionBlocker = transform.parent.Find(interactionBlockerName).gameObject;
        }

        public void doOpenUploadPanel()
        {
            clearUploadInputFields();
            // In the editor the upload inputs are always usable; otherwise Gatekeeper decides
            // whether the next upload is allowed yet. That gate is tied to the time saved after
            // each successful upload.
            bool isInteractable = Application.isEditor || Gatekeeper.checkEnableBackupNextUpload();
            setEnableUploadInteractable(isInteractable);
            CommonHelper.setEnableCanvasGroup(this.uploadPanel, true);
            CommonHelper.setEnableCanvasGroup(this.topPanel, false);
        }

        public void doCloseUploadPanel()
        {
            CommonHelper.setEnableCanvasGroup(this.uploadPanel, false);
            CommonHelper.setEnableCanvasGroup(this.topPanel, true);
        }

        /// <summary>
        /// The download panel only clears its fields here and, unlike the upload panel, does not
        /// recompute whether its inputs are interactable.
        /// </summary>
        public void doOpenDownloadPanel()
        {
            clearDownloadInputFields();
            CommonHelper.setEnableCanvasGroup(this.downloadPanel, true);
            CommonHelper.setEnableCanvasGroup(this.topPanel, false);
        }

        public void doCloseDownloadPanel()
        {
            CommonHelper.setEnableCanvasGroup(this.downloadPanel, false);
            CommonHelper.setEnableCanvasGroup(this.topPanel, true);
        }

        /// <summary>
        /// インタラクションのブロックと解除をします。
        /// </summary>
        /// <param name="isBlock">true　＝　ブロック。 false　=  ブロック解除。</param>
        void setInteractionBlocker(bool isBlock)
        {
            interactionBlocker.SetActive(isBlock);
        }

        void clearUploadInputFields()
        {
            upload_email.text = string.Empty;
            upload_pass.text = string.Empty;
        }

        void setEnableUploadInteractable(bool isInteractable)
        {
            upload_button.interactable = isInteractable;
            upload_email.interactable = isInteractable;
            upload_pass.interactable = isInteractable;
        }

        void clearDownloadInputFields()
        {
            download_email.text = string.Empty;
            download_pass.text = string.Empty;
        }

        void setEnableDownloadInteractable(bool isInteractable)
        {
            download_button.interactable = isInteractable;
            download_email.interactable = isInteractable;
            download_pass.interactable = isInteractable;
        }

        public void doUpload()
        {
            // The blocker goes up and the inputs are disabled before validation, so a failed check
            // must undo both; showInputError does that.
            setInteractionBlocker(true);
            setEnableUploadInteractable(false);
            string email = upload_email.text;
            if (!CommonHelper.isValidEmail(email)) { showInputError(true); return; }
            string pass = upload_pass.text;
            // Passwords of 250 characters or more are rejected: 249 characters passes, and 250
            // shows the format error.
            if (pass.Length >= 250) { showInputError(true); return; }
            StartCoroutine(uploadLoop(email, pass));
        }

        IEnumerator uploadLoop(string email, string pass)
        {
            BackupResultData result = new BackupResultData();
            // Waits for the upload to finish; Gatekeeper writes the outcome into
            // result.resultCode.
            yield return Gatekeeper.uploadSavedDatas(email, pass, result);
            Debug.Log("Backup Upload - result code :" + result.resultCode);
            switch (result.resultCode)
            {
                // Any code not listed below falls back to the generic message errorMessage255 and
                // locks the upload inputs.
                default:
                    // 想定されていないコードの場合は、通信エラーにしとく。
                    openMessageDialog();
                    errorMessage255.SetActive(true);
                    setEnableUploadInteractable(false);
                    break;
                case 0:
                    // Records when the next upload becomes allowed, which later limits
                    // doOpenUploadPanel through checkEnableBackupNextUpload.
                    Gatekeeper.saveBackupNextEnableUploadDateTime();
                    openMessageDialog();
                    uploadMessage1.SetActive(true);
                    // Returns to the top panel while the success message stays on top in the
                    // dialog.
                    doCloseUploadPanel();
                    break;
                case -1:
                    // ユーザーの作成に失敗しました。
                    // 内部エラー
                    openMessageDialog();
                    errorMessage1.SetActive(true);
                    // Codes -1, -2 and -3 re-enable the inputs so the user can try again, while
                    // the codes after them leave the inputs locked.
                    setEnableUploadInteractable(true);
                    break;
                case -2:
                    // ユーザーの作成に失敗しました。
                    // 重複登録
                    openMessageDialog();
                    errorMessage2.SetActive(true);
                    setEnableUploadInteractable(true);
                    break;
                case -3:
                    // ユーザーの作成に失敗しました。
                    // 内部エラー
                    openMessageDialog();
                    errorMessage3.SetActive(true);
                    setEnableUploadInteractable(true);
                    break;
                case -4:
                    // 書式エラー
                    openMessageDialog();
                    errorMessage4.SetActive(true);
                    setEnableUploadInteractable(false);
                    break;
                case -5:
                    // 処理に失敗しました。
                    // 書式エラー。ファイル容量が 1.5MByte を超えています。
                    openMessageDialog();
                    uploadErrorMessage5.SetActive(true);
                    setEnableUploadInteractable(false);
                    break;
                case -6:
                    // 処理に失敗しました。
                    // 書式エラー。ファイル数が20を超えています。
                    openMessageDialog();
                    uploadErrorMessage6.SetActive(true);
                    setEnableUploadInteractable(false);
                    break;
                case -10:
                    // 通信エラー
                    // 処理は途中で中断されました。
                    openMessageDialog();
                    errorMessage10.SetActive(true);
                    setEnableUploadInteractable(false);
                    break;
                case -13:
                    // 通信エラー
                    // 処理に失敗しました。
                    openMessageDialog();
                    errorMessage13.SetActive(true);
                    setEnableUploadInteractable(false);
                    break;
            }
            // Reached for every result code, so the blocker is always lifted once the upload
            // response has been handled.
            setInteractionBlocker(false);
        }

        public void doDownload()
        {
            setInteractionBlocker(true);
            setEnableDownloadInteractable(false);
            string email = download_email.text;
            if(!CommonHelper.isValidEmail(email)) { showInputError(false); return; }
            string pass = download_pass.text;
            // Uses the same 250-character limit as upload and the same error path, with the
            // download inputs re-enabled.
            if (pass.Length >= 250) { showInputError(false); return; }
            StartCoroutine(downloadLoop(email, pass));
        }

        IEnumerator downloadLoop(string email, string pass)
        {
            BackupResultData result = new BackupResultData();
            // Waits for the download; Gatekeeper fills result.resultCode the same way as for
            // upload.
            yield return Gatekeeper.downloadSavedDatas(email, pass, result);
            Debug.Log("Backup Upload - result code :" + result.resultCode);
            switch (result.resultCode)
            {
                case 0:
                    //ダウンロード成功
                    openMessageDialog();
                    downloadMessage1.SetActive(true);
                    setEnableDownloadInteractable(false);
                    doCloseDownloadPanel();
                    // Marks that the loaded data needs a restart, which happens the next time
                    // closeMessageDialog runs.
                    isReboot = true;
                    break;
                case -1:
                    // No.2 指定したemail/passwordに該当するユーザが存在しません。
                    openMessageDialog();
                    errorMessage1.SetActive(true);
                    // Codes -1, -2, -3, -5 and -7 leave the download inputs usable for another
                    // try, while -4, -6, -9, -10, -13 and unknown codes lock them.
                    setEnableDownloadInteractable(true);
                    break;
                case -2:
                    // No.2 指定したemail/passwordに該当するユーザが存在しません。
                    openMessageDialog();
                    errorMessage2.SetActive(true);
                    setEnableDownloadInteractable(true);
                    break;
                case -3:
                    // 書式エラー
                    openMessageDialog();
                    errorMessage3.SetActive(true);
                    setEnableDownloadInteractable(true);
                    break;
                case -4:
                    // 書式エラー
                    openMessageDialog();
                    errorMessage4.SetActive(true);
                    setEnableDownloadInteractable(false);
                    break;
                case -5:
                    // 処理に失敗しました。
                    // 書式エラー。ファイル容量が 1.5MByte を超えています。
                    openMessageDialog();
                    doenloadErrorMessage5.SetActive(true);
                    setEnableDownloadInteractable(true);
                    break;
                case -6:
                    // 処理に失敗しました。
                    // 書式エラー。ファイル数が20を超えています。
                    openMessageDialog();
                    doenloadErrorMessage6.SetActive(true);
                    setEnableDownloadInteractable(false);
                    break;
                case -7:
                    // No.6 処理に失敗しました。ユーザーのファイル容量が 30MByte を超えています。
                    openMessageDialog();
                    doenloadErrorMessage7.SetActive(true);
                    setEnableDownloadInteractable(true);
                    break;
                case -9:
                    // No.9 処理に失敗しました。ダウンロード可能と推測するのは処理開始から１時間とし、それ以降の場合、書き戻しなし。
                    // ダウンロード不可
                    setEnableDownloadInteractable(false);
                    break;
                case -10:
                    // 通信エラー
                    // 処理は途中で中断されました。
                    openMessageDialog();
                    errorMessage10.SetActive(true);
                    setEnableDownloadInteractable(false);
                    break;
                case -13:
                    // 通信エラー
                    // 処理に失敗しました。
                    openMessageDialog();
                    errorMessage13.SetActive(true);
                    setEnableDownloadInteractable(false);
                    break;
                default:
                    // 想定されていないコードの場合は、通信エラーにしとく。
                    openMessageDialog();
                    errorMessage255.SetActive(true);
                    setEnableDownloadInteractable(false);
                    break;
            }
            setInteractionBlocker(false);
        }

        /// <summary>
        /// 入力が書式エラーの場合：メッセージを表示して、ブロックを解除し、入力し直せるようにします。
        /// </summary>
        void showInputError(bool isUpload)
        {
            openMessageDialog();
            errorMessage4.SetActive(true);
            // Re-enables only the side that failed validation; the other panel's inputs are left
            // as they were.
            if (isUpload) setEnableUploadInteractable(true); else setEnableDownloadInteractable(true);
            setInteractionBlocker(false);
        }

        void openMessageDialog()
        {
            // All fourteen message objects are hidden first so that only the one the caller
            // activates next is visible.
            uploadMessage1.SetActive(false);
            downloadMessage1.SetActive(false);
            errorMessage13.SetActive(false);
            errorMessage10.SetActive(false);
            errorMessage1.SetActive(false);
            errorMessage2.SetActive(false);
            errorMessage3.SetActive(false);
            errorMessage4.SetActive(false);
            errorMessage255.SetActive(false);
            uploadErrorMessage5.SetActive(false);
            uploadErrorMessage6.SetActive(false);
            doenloadErrorMessage5.SetActive(false);
            doenloadErrorMessage6.SetActive(false);
            doenloadErrorMessage7.SetActive(false);
            CommonHelper.setEnableCanvasGroup(this.messageDialog, true);
        }

        public void closeMessageDialog()
        {
            // Before a successful download the dialog simply closes. Afterwards, closing it starts
            // TitleSceneController's reboot coroutine on this object and leaves the dialog open.
            if (!isReboot)
            {
                CommonHelper.setEnableCanvasGroup(this.messageDialog, false);
            }
            else
            {
                StartCoroutine(TitleSceneController.instance.rebootTitleScene());
            }
        }
    }
}
