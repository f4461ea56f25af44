/*
 * Holds game-wide state as statics, plus a singleton component that is found or created on first
 * use. The instance getter looks for an active object named "Universe"; if there is none, it
 * instantiates the Resources prefab and, in play mode, keeps it across scene loads. Slot counts
 * and gems are loaded from Gatekeeper on first read, held as EncedLong values, and saved back as a
 * whole after each update. It also caches the genuineness check, decides whether user input is
 * accepted, and runs coroutines on the singleton.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace SyvoNo.Triglav
{
    [DisallowMultipleComponent]
    public class Universe : MonoBehaviour
    {
        public enum PlayerClass                 // プレイヤークラス
        {
            Sword,
            Axe,
            Dagger
        }

        public static CharacterSaveData currentCharacterSaveData;


        // 定数
        public const string SystemSceneName = "System";
        /// <summary>
        /// Becomes true in Start, one frame after this object's Awake.
        /// </summary>
        public static bool initialized = false;
        public const float deathPenalty = 0.1f;
        public const float defaultMasterVolume = 0.0f;
        public const float defaultBGMVolume = -10.0f;
        public const float defaultSEVolume = 0.0f;
        // 強引にAudioMixerの定数持ってきます。定義変わったら修正してね
        public const string masterVolumeName = "MasterVolume";
        public const string bgmVolumeName = "BGMVolume";
        public const string seVolumeName = "SEVolume";
        public const string mixerDefaultSnapshotName = "Default";

        public static EncedLong characterSlotCount;
        public static EncedLong storageSlotCount;
        public static EncedLong gem;

        public static bool isAffiliate = false;
        public static BGMController.BGMController_DataSet currentBGM;

        public static PlayerClass currentPlayerClass;

        /// <summary>
        /// This instance property reads and writes the static field, so every Universe shares one
        /// language value.
        /// </summary>
        public UnityEngine.SystemLanguage language { get { return Language; } set { Language = value; } }
        public static SystemLanguage Language = SystemLanguage.English;

        public static int BGMPriority = ( int ) AudioSourcePriority.High;

        public Vector2 stageSize = new Vector2( 2048, 2048 );
        public int gameMainFrameWidthMin = 32;
        public float gameMainFrameHightMaxRate = 1.2f;
        public int cameraDefaultSize = 420;
        public int inventryHeight = 100;

        private static Universe _instance;
        public static Universe instance
        {
            get
            {
                GameObject arg;
                // The search matches by name only and does not see inactive objects. If the object
                // found has no Universe component, the getter returns null and searches again on
                // the next call.
                if ( _instance == null )
                {
                    Transform[] allTransform = GameObject.FindObjectsOfType<Transform>();
                    foreach ( Transform tr in allTransform )
                    {
                        if ( tr.name == "Universe" )
                        {
                            _instance = tr.GetComponent<Universe>();
                            return _instance;
                        }
                    }

                    // なければ作成
                    arg = Resources.Load<GameObject>( "Universe" );
                    arg = Instantiate ( arg );
                    // DontDestroyOnLoad is only valid in play mode, so in the editor the created
                    // object is left as an ordinary scene object.
                    if ( Application.isPlaying )
                    {
                        DontDestroyOnLoad ( arg );
                    }
                    arg.name = "Universe";
                    _instance = arg.GetComponent<Universe>();
                }

                return _instance;
            }

            set
            {
                _instance = value;
            }
        }

        void Awake()
        {
            // A Universe that runs Awake replaces whatever reference the getter had cached or
            // created.
            Universe.instance = this;
        }

        void Start()
        {
            // Marks startup complete for code that reads Universe.initialized.
            Universe.initialized = true;
        }

        public void Reset()
        {

        }

        // 正規ユーザーかどうかのチェック（一度確認をしたらいいので１回しか判定しないようにする）
        // gradle使用でApplication.genuineメソッドが無効になるので
        // Gradle環境から判定する方法だと外部環境から動的にアプリの正規判定書き換えが出来るようになるので無効
        // _isGenuineフィールドは判定書き換えできないように分離している
        public static bool _isGenuine = false;
        public static bool isInitGenuine = false;
        /// <summary>
        /// Reports true until initGenuine has run; after that, it reports the stored result. For
        /// example, with the check unavailable, this is true before init and false after.
        /// </summary>
        public static bool isGenuine
        {
            get
            {
                // 正規ユーザし書き換えられないように分離
                return ( !isInitGenuine || _isGenuine );
            }
        }

        // 正規ユーザーかどうかのチェック（一度確認をしたらいいので１回しか判定しないようにする）
        // gradle使用でApplication.genuineメソッドが無効になるので
        // Gradle環境から判定する方法だと外部環境から動的にアプリの正規判定書き換えが出来るようになるので無効
        // _isGenuineフィールドは判定書き換えできないように分離している
        public static void initGenuine()
        {
            // Only the first call checks. If genuineCheckAvailable is false, the stored result is
            // false.
            if ( ! isInitGenuine )
            {
                _isGenuine = ( Application.genuineCheckAvailable && Application.genuine );
                isInitGenuine = true;
            }
        }

        private static void saveCommonUserData()
        {
            // If any of the three fields is null, all three are reloaded from storage before
            // saving.
            if (characterSlotCount == null ||
                storageSlotCount == null ||
                gem == null)
            {
                loadCommonUserData();
            }

            // The long values are cast to int for storage.
            UserCommonStatus userCommonStatus = new UserCommonStatus(
                Application.version,
                (int)characterSlotCount.read(),
                (int)storageSlotCount.read(),
                (int)gem.read()
            );

            Gatekeeper.saveUserCommonStatus(userCommonStatus);
        }

        private static void loadCommonUserData()
        {
            UserCommonStatus userCommonStatus = Gatekeeper.loadUserCommonStatus();

            // One load fills all three fields, so later getters skip it.
            characterSlotCount = new EncedLong(userCommonStatus.characterSlotCount);
            storageSlotCount = new EncedLong(userCommonStatus.storageSlotCount);
            gem = new EncedLong(userCommonStatus.gemCount);

            userCommonStatus = null;
        }

        public static int getCharacterSlotCount()
        {
            if (characterSlotCount == null)
            {
                loadCommonUserData();
            }
            // Reads through the EncedLong and casts the long to int.
            return (int)characterSlotCount.read();
        }

        public static int getStorageSlotCount()
        {
            if (storageSlotCount == null)
            {
                loadCommonUserData();
            }
            return (int)storageSlotCount.read();
        }

        public static int getGemCount()
        {
            if (gem == null)
            {
                loadCommonUserData();
            }
            return (int)gem.read();
        }

        public static void updateCharacterSlotCount(int characterSlotCount)
        {
            // Writes to the in-memory value, then saves all three counts. This field must already
            // be loaded, for example by getCharacterSlotCount, because write is called on it
            // directly.
            Universe.characterSlotCount.write(characterSlotCount);
            saveCommonUserData();
        }

        public static void updateStorageSlotCount(int storageSlotCount)
        {
            Universe.storageSlotCount.write(storageSlotCount);
            saveCommonUserData();
        }

        public static void updateGemCount(int gem)
        {
            Universe.gem.write(gem);
            saveCommonUserData();
        }

        // ユーザーのコントロールを受けられるかどうか
        public static bool isUserControllEnabled
        {
            get
            {
                // Input is accepted only after the system state has passed NotStarted, while no
                // floor is loading, and while isAffiliate is false.
                if ( SystemRoot.state > SystemRoot.State.NotStarted && !FloorController.isLoading && !isAffiliate )
                {
                    return true;
                }

                return false;
            }
        }

        public static bool isPlayerLive ( )
        {
            bool result = false;
            // With no PlayerController, the player counts as not alive.
            if ( PlayerController.instance != null )
            {
                result = ( ! PlayerController.instance.stats.isDead );
            }

            return result;
        }

        // Playerプレハブ名取得
        public static string playerPrefabName(PlayerClass playerClass)
        {
            // For example, Dagger gives "PlayerDagger".
            return "Player" + playerClass.ToString();
        }

        public static Vector2 UIScreenScale(CanvasScaler canvasScaler)
        {
            if (canvasScaler != null)
            {
                Vector2 referenceResolution = canvasScaler.referenceResolution;
                // Returns reference resolution divided by screen size; for example, a reference
                // width of 1080 on a 540-pixel screen gives 2. Without a scaler, the result is (1,
                // 1).
                return new Vector2(referenceResolution.x / Screen.width, canvasScaler.referenceResolution.y / Screen.height);
            }

            return Vector2.one;
        }

        public static Coroutine GlobalStartCoroutine ( System.Collections.IEnumerator routine )
        {
            // Runs the routine on the singleton, creating it if needed, so its lifetime follows
            // that object rather than the caller's.
            return instance.globalStartCoroutine ( routine );
        }

        public Coroutine globalStartCoroutine ( System.Collections.IEnumerator routine )
        {
            return StartCoroutine ( routine );
        }

        public static System.Collections.IEnumerator loadSystemScene ( )
        {
            // Loads in single mode by default, replacing the loaded scenes. The caller's coroutine
            // resumes each frame until isDone.
            AsyncOperation ao = SceneManager.LoadSceneAsync ( SystemSceneName );
            while ( ! ao.isDone )
            {
                yield return null;
            }
        }
    }
}
