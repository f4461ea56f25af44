/*
 * Keeps game data in PlayerPrefs. Most values are serialized to JSON, encrypted with a shared key
 * and a random prefix that seeds the IV, and stored under fixed keys, while language, toggles and
 * volumes are stored as plain values. Character data is split into one summary dictionary keyed by
 * character name, cached lazily in _characterSummarys, and one full record per character stored
 * under its id, so a character write also rewrites the summary. Backup upload packs the status,
 * patch ids, storage and every character into one encrypted packet and posts it. Download reverses
 * this, wiping the local characters before rebuilding them, and both coroutines report through the
 * BackupResultData they are given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using UnityEngine.Networking;

namespace SyvoNo.Triglav
{
  public class Gatekeeper : MonoBehaviour
  {
    /// <summary>
    /// Number of leading characters decryptAES takes as the IV seed; the rest of the stored string
    /// is the ciphertext.
    /// </summary>
    public const int sessionKeyLength = 40;
    private const string commonKey = "COMMON_AES_KEY_PLACEHOLDER";
    private const string storageKeyName = "Common_PlayerSharedStorage";

    public const string FirstInstallVersionKeyName = "Common_fastInstallVersion";

    private const string savedataUploadAccessCode = "UPLOAD_ACCESS_CODE_PLACEHOLDER";
    private const string savedataUploadServerURL = @"https://savedata.example/player_saveddata_upload.php";
    private const string savedataDownloadAccessCode = "DOWNLOAD_ACCESS_CODE_PLACEHOLDER";
    private const string savedataDownloadServerURL = @"https://savedata.example/player_saveddata_download.php";

    private const string savedataEmailFieldName = "email";
    private const string savedataPassFieldName = "pass";
    private const string savedataTerminalIDFieldName = "deviceID";
    private const string savedataDataFieldName = "savedata";
    private const string savedataKeyCodeFieldName = "keyCode";

    /// <summary>
    /// Lazily loaded cache of the character summaries. While it is null, the next
    /// loadCharactersSummury reads it from PlayerPrefs, and removeAllCharacterSaveData sets it back
    /// to null.
    /// </summary>
    private static SaveDataSet _characterSummarys;
    private static string userCommonStatusKey = "ss2SG_jYAMlLRFEQsjCBlPj4nw6wM1SlICRq9bvbJW";
    private static string characterSummarysKey = "SyvoNo_Triglav_CharactersSummary";
    private static string adminCharacterID = "SyvoNo_Triglav_DebugCharacterData";
    private const string patchedKay = "SyvoNo_Triglav_Patched";
    private const string patchedKayHead = "SyvoNo_Triglav_Patched_";

    private const string backup_NextEnableUploadDateTimeKey = "K8hCIMVHToIUPbNU";

    private const string languageSaveKey = "SyvoNo_Triglav_common_language";
    private const string playerAutoHealSaveKey = "SyvoNo_Triglav_common_player_autoHeal";
    private const string playerAutoTargetSaveKey = "SyvoNo_Triglav_common_player_autoTarget";
    private const string masterVolumeSaveKey = "SyvoNo_Triglav_common_audio_masterVolume";
    private const string bgmVolumeSaveKey = "SyvoNo_Triglav_common_audio_bgmVolume";
    private const string seVolumeSaveKey = "SyvoNo_Triglav_common_audio_seVolume";

    public const string GLVLKeyName = "AWZ8w_4XjhmMnssU2sin68eSGZfUzmw4";

    /// <summary>
    /// Each call derives the IV from a newly generated random text and stores that text in front of
    /// the ciphertext, so decryptAES can rebuild the IV from the stored string alone.
    /// </summary>
    private static string encryptAES(string str)
    {
      string sessionKey = Mathfx.makeRandomText(20);

      string encStr = RijndaelDataConverter.EncryptAES256(
        commonKey,
        RijndaelDataConverter.makeIV(sessionKey, 16),
        str
      );

      return sessionKey + encStr;
    }

    private static string decryptAES(string str)
    {
      // Splits the stored string into the IV seed (the first sessionKeyLength characters) and the
      // ciphertext. A string shorter than sessionKeyLength makes Substring throw.
      string sessionKey = str.Substring(0, sessionKeyLength);
      string encStr = str.Substring(sessionKeyLength);

      string ivStr = RijndaelDataConverter.makeIV(sessionKey, 16);

      return RijndaelDataConverter.DecryptAES256(
        commonKey,
        ivStr,
        encStr
      );
    }

    /// <summary>
    /// Returns defaultValue when the key is missing or holds an empty string, so empty input is
    /// never handed to decryptAES.
    /// </summary>
    private static string loadDataAndDecrypt(string key, string defaultValue)
    {
      string str = PlayerPrefs.GetString(key, String.Empty);
      return !String.IsNullOrEmpty(str) ? decryptAES(str) : defaultValue;
    }

    private static string loadStorageItemsJson()
    {
      // An empty JSON array stands for "no stored items".
      return loadDataAndDecrypt(storageKeyName, "[]");
    }

    public static void loadStorageItems(List<StorageDataSet> list)
    {
      var json = loadStorageItemsJson();

      // Dereferences ItemLiblary.instance and PlayerController.instance, so both must exist before
      // this is called.
      StorageDataSet.jsonToItemList(
        json, ItemLiblary.instance.items, PlayerController.instance.playerClass, list);
    }

    public static void saveStorageItems(List<StorageDataSet> list)
    {
      var json = StorageDataSet.listConvertToJson(list);
      saveStorageItemsJson(json);
    }

    private static void saveStorageItemsJson(string json)
    {
      PlayerPrefs.SetString(storageKeyName, encryptAES(json));
    }

    /// <summary>
    /// Records the running app version only on the first call that finds nothing stored; later
    /// calls leave the stored value unchanged.
    /// </summary>
    public static void checkFirstInstallVersion()
    {
      var fastV = PlayerPrefs.GetString(FirstInstallVersionKeyName, String.Empty);

      if (String.IsNullOrEmpty(fastV))
      {
        PlayerPrefs.SetString(FirstInstallVersionKeyName, Application.version);
      }
    }

    public static void saveUserCommonStatus(UserCommonStatus ucs)
    {
      string json = JsonConvert.SerializeObject(
        ucs,
        Formatting.None,
        new JsonConverter[] {new StringEnumConverter()}
      );
      // StringEnumConverter writes enums by name, and Save flushes PlayerPrefs at once instead of
      // waiting for a later flush.
      PlayerPrefs.SetString(userCommonStatusKey, encryptAES(json));
      PlayerPrefs.Save();
    }

    public static UserCommonStatus loadUserCommonStatus()
    {
      UserCommonStatus userCommonStatus;
      string str = loadDataAndDecrypt(userCommonStatusKey, String.Empty);

      // When nothing is stored, a fresh status for the current app version is created and written
      // immediately, so later loads read it back instead of creating a new one.
      if (String.IsNullOrEmpty(str))
      {
        userCommonStatus = new UserCommonStatus(Application.version);
        saveUserCommonStatus(userCommonStatus);
      }
      else
      {
        userCommonStatus = JsonConvert.DeserializeObject<UserCommonStatus>(str);
      }

      return userCommonStatus;
    }

    /// <summary>
    /// Packs and encrypts all local save data, then runs the private overload with this device's
    /// unique identifier. The caller reads result.resultCode once the coroutine has finished.
    /// </summary>
    public static IEnumerator uploadSavedDatas(
      string email,
      string pass,
      BackupResultData result)
    {
      var sendSet = createUploadDataSet();
      var json = JsonConvert.SerializeObject(
        sendSet,
        Formatting.None,
        new JsonConverter[] {new StringEnumConverter()}
      );
      
      var encedData = encryptAES(json);

      yield return uploadSavedDatas(
        email,
        pass,
        SystemInfo.deviceUniqueIdentifier,
        encedData,
        result);
    }

    private static DataTransferPacketDataSet createUploadDataSet()
    {
      var status = loadUserCommonStatus();
      var patch = loadPatched();
      var storageJson = loadStorageItemsJson();
      // Storage is kept as a JSON array of strings, so it is parsed into a string array for the
      // packet rather than being embedded as raw JSON text.
      var storageStrAry = JsonConvert.DeserializeObject<string[]>(storageJson);
      // Loads the summary cache if needed; the character array gets one slot per summary entry.
      var cts = loadCharactersSummury();
      var characterLen = cts.characters.Count;
      var characters = new CharacterSaveData[characterLen];

      var i = 0;
      // Each summary's id is the PlayerPrefs key of its full record. loadCharacterData returns
      // null for an id with no stored record, which leaves a null slot in the array.
      foreach (var summary in cts.characters.Values)
      {
        characters[i] = loadCharacterData(summary.id);
  
        ++i;
      }
    
      return new DataTransferPacketDataSet(
        Application.version,
        patch,
        status,
        storageStrAry,
        characters
      );
    }

    private static IEnumerator uploadSavedDatas(
      string email,
      string pass,
      string deviceID,
      string encedData,
      BackupResultData result)
    {
      // The server receives the email, the password, the device id, the encrypted packet and the
      // upload access code.
      var form = new WWWForm();
      form.AddField(savedataEmailFieldName, email);
      form.AddField(savedataPassFieldName, pass);
      form.AddField(savedataTerminalIDFieldName, deviceID);
      form.AddField(savedataDataFieldName, encedData);
      form.AddField(savedataKeyCodeFieldName, savedataUploadAccessCode);

      using (UnityWebRequest www = UnityWebRequest.Post(savedataUploadServerURL, form))    
      {
        // Sends the body with a known length instead of chunked encoding.
        www.chunkedTransfer = false;
        yield return www.Send();

        // Result codes are -13 for a transport error and -10 for any status other than 200. A body
        // of exactly "0" gives 0, a body of "-1" to "-6" is copied as that number, and any other
        // body gives -255.
        if (www.isError)
        {
          Debug.Log(www.error);
          result.resultCode = -13;
        }
        else if (www.responseCode != 200L)
        {
          Debug.Log(www.responseCode);
          result.resultCode = -10;
        }
        else
        {
          if (www.downloadHandler.text == "0")
          {
            result.resultCode = 0;
            Debug.Log("upload success!");
          }
          else
          {
            switch (www.downloadHandler.text)
            {
              case "-1":
                result.resultCode = -1;
                break;
              case "-2":
                result.resultCode = -2;
                break;
              case "-3":
                result.resultCode = -3;
                break;
              case "-4":
                result.resultCode = -4;
                break;
              case "-5":
                result.resultCode = -5;
                break;
              case "-6":
                result.resultCode = -6;
                break;
              default:
                result.resultCode = -255;
                break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Same as the four-argument overload, using this device's unique identifier.
    /// </summary>
    public static IEnumerator downloadSavedDatas(
      string email,
      string pass,
      BackupResultData result)
    {
      yield return downloadSavedDatas(
        email,
        pass,
        SystemInfo.deviceUniqueIdentifier,
        result);
    }

    public static IEnumerator downloadSavedDatas(
      string email,
      string pass,
      string deviceID,
      BackupResultData result)
    {
      var form = new WWWForm();
      form.AddField(savedataEmailFieldName, email);
      form.AddField(savedataPassFieldName, pass);
      form.AddField(savedataTerminalIDFieldName, deviceID);
      form.AddField(savedataKeyCodeFieldName, savedataDownloadAccessCode);

      using (UnityWebRequest www = UnityWebRequest.Post(savedataDownloadServerURL, form))    
      {
        yield return www.Send();

        if (www.isError)
        {
          Debug.Log(www.error);
          result.resultCode = -13;
        }
        else if (www.responseCode != 200L)
        {
          Debug.Log(www.responseCode);
          result.resultCode = -10;
        }
        else if (www.downloadHandler.text.Length <= 2)
        {
          // A body of at most two characters is read as an error code: -1 to -7 or -9 are copied,
          // and anything else gives -255. A longer body is treated as an encrypted packet.
          switch (www.downloadHandler.text)
          {
            case "-1":
              result.resultCode = -1;
              break;
            case "-2":
              result.resultCode = -2;
              break;
            case "-3":
              result.resultCode = -3;
              break;
            case "-4":
              result.resultCode = -4;
              break;
            case "-5":
              result.resultCode = -5;
              break;
            case "-6":
              result.resultCode = -6;
              break;
            case "-7":
              result.resultCode = -7;
              break;
            case "-9":
              result.resultCode = -9;
              break;
            default:
              result.resultCode = -255;
              break;
          }
        }
        else
        {
          // resultCode is set to 0 before parsing. A JSON failure overwrites it with -65535 and
          // leaves dataSet null, so no local data is touched.
          result.resultCode = 0;
          var dJson = decryptAES(www.downloadHandler.text);
          DataTransferPacketDataSet dataSet = null;

          try {
            dataSet = JsonConvert.DeserializeObject<DataTransferPacketDataSet>(dJson);
          } catch {
            result.resultCode = -65535;
          }

          if (dataSet != null)
          {
            // The order matters. The local characters are wiped and the cache is cleared first,
            // then loadCharactersSummury finds no stored summary and creates an empty one, which
            // the loop below fills.
            removeAllCharacterSaveData();
            loadCharactersSummury();
            saveCharactersSummury();
            saveUserCommonStatus(dataSet.status);
            Universe.characterSlotCount = Universe.storageSlotCount = Universe.gem = null;
            // Storage arrives as a string array and is turned back into the JSON form that
            // loadStorageItemsJson reads.
            saveStorageItemsJson(CommonHelper.listConvertToJson(dataSet.storage));
            savePatched(dataSet.patched);

            foreach (var saveData in dataSet.characters)
            {
              var summary = new CharacterSummary();
              summary.copyFrom(saveData);
              // Summaries are keyed by character name, so two packet characters with the same name
              // make Dictionary.Add throw.
              _characterSummarys.characters.Add(saveData.name, summary);

              // Passing true stores only the record and skips the per-character summary update and
              // flush. The summary is saved once after the loop and flushed by PlayerPrefs.Save.
              saveCharacterData(saveData, true);
            }

            saveCharactersSummury();
            
            PlayerPrefs.Save();
          }
        }
      }
    }

    private static void removeAllCharacterSaveData()
    {
      var cts = loadCharactersSummury();
      if (cts != null)
      {
        // Copies the names first because removeCharacter removes entries from this same
        // dictionary, and changing a Dictionary while enumerating it throws.
        var nameAry = new string[cts.characters.Count];
        var i = 0;
        foreach (var nameStr in cts.characters.Keys)
        {
          nameAry[i] = nameStr;
          ++i;
        }

        foreach (var name in nameAry)
        {
          if (!String.IsNullOrEmpty(name))
          {
            removeCharacter(name);
          }
        }

        removeCharactersSummury();
      }

      // Clearing the cache makes the next loadCharactersSummury read storage, where the summary
      // key was just deleted, so it starts from an empty set.
      _characterSummarys = null;
    }

    public static void removeCharactersSummury()
    {
      PlayerPrefs.DeleteKey(characterSummarysKey);
    }

    /// <summary>
    /// Returns true only when the name is in the already loaded cache and its record key existed;
    /// otherwise nothing changes. It does not load the cache itself, so it returns false before
    /// loadCharactersSummury has run.
    /// </summary>
    public static bool removeCharacter(string name)
    {
      bool result = false;
      
      if (_characterSummarys != null &&
          _characterSummarys.characters.ContainsKey(name) &&
          removeCharacterData(_characterSummarys.characters[name].id))
      {
        _characterSummarys.characters.Remove(name);
        saveCharactersSummury();
        result = true;
        PlayerPrefs.Save();
      }

      return result;
    }

    /// <summary>
    /// Serializes whatever _characterSummarys currently holds, without flushing; callers call
    /// PlayerPrefs.Save when they need it.
    /// </summary>
    public static void saveCharactersSummury()
    {
      string json = JsonConvert.SerializeObject(
        _characterSummarys,
        Formatting.None,
        new JsonConverter[] {new StringEnumConverter()}
      );
      
      PlayerPrefs.SetString(characterSummarysKey, encryptAES(json));
    }

    /// <summary>
    /// Reads and decrypts the summary only while the cache is null; later calls return the same
    /// object. When nothing is stored, an empty set is created and saved.
    /// </summary>
    public static SaveDataSet loadCharactersSummury()
    {
      if (_characterSummarys == null)
      {
        string str = loadDataAndDecrypt(characterSummarysKey, String.Empty);

        if (String.IsNullOrEmpty(str))
        {
          _characterSummarys = new SaveDataSet();
          saveCharactersSummury();
        }
        else
        {
          _characterSummarys = JsonConvert.DeserializeObject<SaveDataSet>(str);
        }
      }

      return _characterSummarys;
    }

    /// <summary>
    /// Adds the entry under its name or replaces the existing one, then writes the whole summary
    /// set back.
    /// </summary>
    public static void saveCharacterSummary(CharacterSummary characterSummary)
    {
      SaveDataSet ss = loadCharactersSummury();
      
      if (ss.characters.ContainsKey(characterSummary.name))
      {
        ss.characters[characterSummary.name] = characterSummary;
      }
      else
      {
        ss.characters.Add(characterSummary.name, characterSummary);
      }

      saveCharactersSummury();
    }

    public static CharacterSummary loadCharacterSummary(string name)
    {
      CharacterSummary result = null;
      SaveDataSet ss = loadCharactersSummury();

      if (ss.characters.ContainsKey(name))
      {
        result = ss.characters[name];
      }

      return result;
    }

    /// <summary>
    /// Updates only an entry that already exists in a loaded cache. A character without an entry
    /// gets no summary here.
    /// </summary>
    private static void saveCharacterSummary(CharacterSaveData characterSaveData)
    {
      if (
        _characterSummarys != null &&
        _characterSummarys.characters.ContainsKey(characterSaveData.name)
        )
      {
        _characterSummarys.characters[characterSaveData.name].update(characterSaveData);
        saveCharactersSummury();
      }
    }

    public static void saveCharacterData(CharacterSaveData characterSaveData)
    {
      saveCharacterData(characterSaveData, false);
    }

    public static void saveCharacterData(CharacterSaveData characterSaveData, bool isCharacterSaveDataOnly)
    {
      // Characters without an id all share one fixed fallback key.
      string key = !String.IsNullOrEmpty(characterSaveData.id)
        ? characterSaveData.id
        : adminCharacterID;

      string json = JsonConvert.SerializeObject(
        characterSaveData,
        Formatting.None,
        new JsonConverter[] {new StringEnumConverter()}
      );
      PlayerPrefs.SetString(key, encryptAES(json));

      // With false, the summary entry is refreshed and everything is flushed. With true, only the
      // record is written, and the summary and the flush are left to the caller.
      if (!isCharacterSaveDataOnly)
      {
        saveCharacterSummary(characterSaveData);

        PlayerPrefs.Save();
      }
    }

    public static CharacterSaveData loadCharacterData(string characterID)
    {
      CharacterSaveData result = null;

      // Returns null when no record is stored under the id.
      if (PlayerPrefs.HasKey(characterID))
      {
        var json = loadDataAndDecrypt(characterID, String.Empty);
        result = JsonConvert.DeserializeObject<CharacterSaveData>(json);
      }

      return result;
    }

    private static bool removeCharacterData(string characterID)
    {
      bool result = false;
      
      if (PlayerPrefs.HasKey(characterID))
      {
        PlayerPrefs.DeleteKey(characterID);
        result = true;
      }

      return result;
    }

    /// <summary>
    /// For each patch not yet recorded, writes its flags into every character whose stored version
    /// compares older than the patch version. It then records the ids of all patches in the list as
    /// applied.
    /// </summary>
    public static void allCharacterFlagsPatch(PatchDataSet[] patchList)
    {
      var cts = loadCharactersSummury();

      if (cts != null && cts.characters != null)
      {
        // One BitArray and one string array are reused for every character. convertStrToBitArray
        // clears all bits before parsing, so bits from the previous character do not carry over.
        var bitArray = new System.Collections.BitArray(FlagController.flags.Length);
        var flagData = new string[8];
        var aryLen = cts.characters.Count;
        // Holds each character's last update version, indexed in the dictionary's enumeration
        // order and filled on the first visit.
        var lastUpdateVersions = new string[aryLen];
        var patchedList = new List<string>();
        var patched = loadPatched();

        for (var l = 0; l < patchList.Length; ++l)
        {
          if (!checkPatched(patched, patchList[l].patchID))
          {
            var cm = 0;
            foreach (var characterSummary in cts.characters.Values)
            {
              if (lastUpdateVersions[cm] == null)
              {
                lastUpdateVersions[cm] = characterSummary.lastUpdateDataVersion;
              }

              // A positive comparison of the patch version against the character's version selects
              // that character for this patch.
              if (CommonHelper.compareVersionNumber(patchList[l].version, lastUpdateVersions[cm]) > 0)
              {
                var characterSaveData = loadCharacterData(characterSummary.id);
                FlagController.convertStrToBitArray(
                  characterSaveData.flagData, bitArray);
                FlagController.SetFlags(bitArray, patchList[l].list);
                FlagController.convertBitArrayToStr(bitArray, ref flagData);
                characterSaveData.flagData = flagData;
                saveCharacterData(characterSaveData, true);
              }

              ++cm;
            }
          }
          
          // Every id in the list is recorded, whether it ran now or was already recorded. Ids that
          // were saved earlier but are missing from this list are dropped, because the whole array
          // is replaced.
          patchedList.Add(patchList[l].patchID);
        }
        
        savePatched(patchedList.ToArray());
        
        PlayerPrefs.Save();
        bitArray = null;
        flagData = null;
        lastUpdateVersions = null;
      }
    }

    /// <summary>
    /// Linear search. A null array means nothing has been recorded yet, so no patch counts as
    /// applied.
    /// </summary>
    private static bool checkPatched(string[] patchedAry, string patchID)
    {
      if (patchedAry == null)
      {
        return false;
      }

      var cm = 0;
      var len = patchedAry.Length;

      while (cm < len)
      {
        if (patchedAry[cm] == patchID)
        {
          return true;
        }

        ++cm;
      }

      return false;
    }

    /// <summary>
    /// Returns null when the key was never written; checkPatched treats null as no applied patches.
    /// </summary>
    private static string[] loadPatched()
    {
      string[] result = null;

      if (PlayerPrefs.HasKey(patchedKay))
      {
        string json = loadDataAndDecrypt(patchedKay, "[]");
        result = JsonConvert.DeserializeObject<string[]>(json);
      }

      return result;
    }

    private static void savePatched(string[] patched)
    {
      string json = CommonHelper.listConvertToJson(patched);
      PlayerPrefs.SetString(patchedKay, encryptAES(json));
    }

    /// <summary>
    /// Stores the local time seven days from now as text in the general "G" format;
    /// checkEnableBackupNextUpload parses it back with DateTime.TryParse.
    /// </summary>
    public static void saveBackupNextEnableUploadDateTime()
    {
      var dt = DateTime.Now;

      dt = dt.AddDays(7);

      PlayerPrefs.SetString(backup_NextEnableUploadDateTimeKey, dt.ToString("G"));
    }

    public static void deleteBackupNextEnableUploadDateTime()
    {
      if (PlayerPrefs.HasKey(backup_NextEnableUploadDateTimeKey))
      {
        PlayerPrefs.DeleteKey(backup_NextEnableUploadDateTimeKey);
      }
    }

    /// <summary>
    /// Returns true when nothing is stored, when the stored text does not parse, or when its time
    /// has passed, and removes the key in the last two cases. A value saved just now blocks uploads
    /// for seven days.
    /// </summary>
    public static bool checkEnableBackupNextUpload()
    {
      var enable = true;
      var dtText = PlayerPrefs.GetString(backup_NextEnableUploadDateTimeKey, String.Empty);

      if (!String.IsNullOrEmpty(dtText))
      {
        DateTime dt;

        if (DateTime.TryParse(dtText, out dt) && dt > DateTime.Now)
        {
          enable = false;
        }
        else
        {
          PlayerPrefs.DeleteKey(backup_NextEnableUploadDateTimeKey);
        }
      }
      
      return enable;
    }

    public static void saveLanguage(SystemLanguage language)
    {
      PlayerPrefs.SetString(languageSaveKey, Enum.GetName(typeof(SystemLanguage), language));
    }

    /// <summary>
    /// On first use, a language is chosen automatically and stored. Later calls parse the stored
    /// enum name, and Enum.Parse throws on a name that is not a SystemLanguage member.
    /// </summary>
    public static SystemLanguage loadLanguage()
    {
      SystemLanguage result;
      var saved = PlayerPrefs.GetString(languageSaveKey, String.Empty);
      if (String.IsNullOrEmpty(saved))
      {
        result = CommonHelper.autoLanguageSelect();
        saveLanguage(result);
      }
      else
      {
        result = (SystemLanguage)(Enum.Parse(typeof(SystemLanguage), saved));
      }

      return result;
    }

    public static void savePlayerAutoHeal(bool isAutoHeal)
    {
      PlayerPrefs.SetInt(playerAutoHealSaveKey, isAutoHeal ? 1 : 0);
    }

    /// <summary>
    /// The default of 1 makes auto-heal on when nothing is stored; only a stored 1 reads as true.
    /// </summary>
    public static bool loadPlayerAutoHeal()
    {
      int result = PlayerPrefs.GetInt(playerAutoHealSaveKey, 1);

      return result == 1;
    }

    public static void savePlayerAutoTarget(bool isAutoTarget)
    {
      PlayerPrefs.SetInt(playerAutoTargetSaveKey, isAutoTarget ? 1 : 0);
    }

    /// <summary>
    /// The same rule as auto-heal: on by default, and only a stored 1 reads as true.
    /// </summary>
    public static bool loadPlayerAutoTarget()
    {
      int result = PlayerPrefs.GetInt(playerAutoTargetSaveKey, 1);

      return result == 1;
    }

    public static void saveMasterVolume(float volume)
    {
      PlayerPrefs.SetFloat(masterVolumeSaveKey, volume);
    }

    /// <summary>
    /// When no volume has been stored, the value falls back to the Universe default.
    /// </summary>
    public static float loadMasterVolume()
    {
      return PlayerPrefs.GetFloat(masterVolumeSaveKey, Universe.defaultMasterVolume);
    }

    public static void saveBGMVolume(float volume)
    {
      PlayerPrefs.SetFloat(bgmVolumeSaveKey, volume);
    }

    public static float loadBGMVolume()
    {
      return PlayerPrefs.GetFloat(bgmVolumeSaveKey, Universe.defaultBGMVolume);
    }

    public static void saveSEVolume(float volume)
    {
      PlayerPrefs.SetFloat(seVolumeSaveKey, volume);
    }

    public static float loadSEVolume()
    {
      return PlayerPrefs.GetFloat(seVolumeSaveKey, Universe.defaultSEVolume);
    }

    /// <summary>
    /// Stores the four values encrypted as JSON and flushes at once.
    /// </summary>
    public static void saveGLVL(DateTime timestamp, DateTime VT, DateTime GT, int GR)
    {
      GoogleLVLSaveDataSet saveData = new GoogleLVLSaveDataSet(timestamp, VT, GT, GR);
      string json = JsonConvert.SerializeObject(
        saveData,
        Formatting.None,
        new JsonConverter[] { new StringEnumConverter() }
      );
      PlayerPrefs.SetString(GLVLKeyName, encryptAES(json));
      PlayerPrefs.Save();
    }

    /// <summary>
    /// result stays null when nothing is stored or when the stored timestamp is not earlier than
    /// now; only a timestamp in the past is returned.
    /// </summary>
    public static void loadGLVL(out GoogleLVLSaveDataSet result)
    {
      result = null;
      string str = PlayerPrefs.GetString(GLVLKeyName, String.Empty);
      if (!String.IsNullOrEmpty(str))
      {
        string json = decryptAES(str);
        GoogleLVLSaveDataSet saveData = JsonConvert.DeserializeObject<GoogleLVLSaveDataSet>(json);
        if (saveData.timestamp < DateTime.Now)
        {
          result = saveData;
        }
      }
    }
  }
}
