/*
 * Downloads, caches and loads Unity asset bundles from a remote server into the persistent data
 * folder, and uses them for atlases, textures, map data, music and sounds. Start records the
 * single instance in a static field, fixes the local root path and reads the saved version files.
 * LoadListFile must run before bundle work: AssetBundleNeedPrepare compares md5 entries of the
 * remote and local file lists, PrepareAssetBundle downloads a stale or missing bundle and records
 * it in the local list, and LoadAssetBundle opens the file from disk. Bundles loaded with
 * auto-unload sit in a table that Update clears half a second after their last use. Most resource
 * coroutines follow the same steps: check, prepare, load the bundle, pull one asset, assign it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.IO;

using DaldeDor;
using LitJson;

using SLua;
using UnityEngine.SceneManagement;

[CustomLuaClass]
public class ResMgr : MonoBehaviour
{
	/// <summary>
	/// Bundle URLs are this string plus the lower-cased bundle name, so it needs a trailing slash;
	/// other downloads cut it at the last occurrence of os, so it must contain that tag or
	/// Substring throws.
	/// </summary>
	public string remotePath = string.Empty;
	/// <summary>
	/// Only tried after the primary request reports an error and ConstVal "EnableBackupRes" is
	/// above zero; the backup writes to the same local file.
	/// </summary>
	public string backupRemotePath = string.Empty;

	/// <summary>
	/// Default shown until Awake replaces it with Application.version.
	/// </summary>
	public static string ver_game = "0.1.3";
    /// <summary>
    /// Replaced in Start from ver_data.txt when that file exists, and saved by SetVerDataLocal
    /// after game data is unzipped.
    /// </summary>
    public static string ver_data = "20181024";
    /// <summary>
    /// Replaced in Start from ver_res.txt when present, and saved by SetVerResLocal after the file
    /// list downloads.
    /// </summary>
    public static string ver_res = "20161102";

    /// <summary>
    /// Assigned in Start, not Awake, so static helpers such as PlaySnd and PlaySndForCond throw a
    /// null reference if called before this component's Start runs.
    /// </summary>
    public static ResMgr cs = null;
    /// <summary>
    /// Gets a trailing '/' in Start; every local path here is built by plain concatenation, so the
    /// slash must be in place before any load or download.
    /// </summary>
    private static string resPath = string.Empty;

    /// <summary>
    /// Filled by LoadNameTagAndBubble; each stays null when its bundle could not be opened.
    /// </summary>
    public static UIAtlas atlasNameTag = null;
    public static UIAtlas atlasBubble = null;
    public static UIAtlas atlasItem = null;
    public static UIAtlas atlasPetIcon = null;
    public static UIAtlas atlasItem1 = null;

    /// <summary>
    /// Set by LoadABManifest and read by GetAllDependencies, so dependency lookups must wait for
    /// that coroutine.
    /// </summary>
    private AssetBundleManifest abManifest;

    /// <summary>
    /// Parsed from filelist.json; null until LoadListFile succeeds, and every md5 and size check
    /// reads from it.
    /// </summary>
    private JsonFileList fileListRemote = null;
    /// <summary>
    /// Entries for bundles whose download finished with the expected byte count; persisted to
    /// filelistlocal.json after each success.
    /// </summary>
    private JsonFileList fileListLocal = null;

    /// <summary>
    /// Cache entry for a bundle opened with auto-unload; loadTime is the realtimeSinceStartup of
    /// the last access and drives UnloadAssetBundles.
    /// </summary>
    class AssetBundleInfo
    {
        public string abName;
        public AssetBundle ab;
        public float loadTime;
    }

    /// <summary>
    /// Names with a request in flight; a second PrepareAssetBundle for the same name waits for
    /// removal instead of downloading again.
    /// </summary>
    private List<string> assetsInDownloading = new List<string>();
    /// <summary>
    /// Names that have failed once this session, so the error dialog appears at most once per name.
    /// </summary>
    private HashSet<string> errorFiles = new HashSet<string>();

    /// <summary>
    /// Keys are lower-cased bundle names, matching the ToLower done by LoadAssetBundle.
    /// </summary>
    private Dictionary<string, AssetBundleInfo> abTable = new Dictionary<string, AssetBundleInfo>();

    public static bool ShowDlErrorMsg = false;
    public static bool bDebugDevice = false;

    /// <summary>
    /// Opened in append mode in Start and left null when opening fails, so any writer must check
    /// for null.
    /// </summary>
    public static StreamWriter sw = null;

    /// <summary>
    /// Start sets this from the platform (platforms not listed keep "win"); it is both the name of
    /// the manifest bundle and the marker cut out of remotePath.
    /// </summary>
    public string os = "win";

    /// <summary>
    /// Returns true whenever an entry with a non-empty res exists, even if sound is turned off,
    /// because the snd setting is only checked inside PlaySndInfo.
    /// </summary>
    public static bool PlaySndForCond(string cond)
    {
        SndInfo info = SndInfo.GetInfo(cond);
        if (info != null && !string.IsNullOrEmpty(info.res))
        {
            cs.PlaySndInfo(info);
            return true;
        }
        return false;
    }

    /// <summary>
    /// With pause_bgm 2 the music is muted and ResumeMusic is scheduled 2 seconds later; Invoke
    /// looks the method up by name, so renaming ResumeMusic silently breaks the resume.
    /// </summary>
    public void PlaySndInfo(SndInfo sndIf)
    {
        if (GameSetting.snd)
        {
            PlaySnd(sndIf.res);
            if (sndIf.pause_bgm > 0)
            {
                PauseMusic();
                Invoke("ResumeMusic", sndIf.pause_bgm);
            }
        }
    }

    public void PauseMusic()
    {
        // Mutes instead of stopping, so the clip keeps its playback position and resumes where it
        // is.
        audioMusic.mute = true;
    }

    public void ResumeMusic()
    {
        // Only unmutes when music is enabled, so a scheduled resume never overrides a player who
        // turned music off.
        if (GameSetting.music)
        {
            audioMusic.mute = false;
        }
    }

    /// <summary>
    /// Name of the last requested track; PlayMusic ignores a request for the same name.
    /// </summary>
    static private string lastMusic = null;
    /// <summary>
    /// Static and taken once from this GameObject in Start; PauseMusic, ResumeMusic and DoPlayMusic
    /// need Start to have run first.
    /// </summary>
    private static AudioSource audioMusic = null;

	void Awake()
	{
        if (Application.isEditor) Debug.Log(Application.version);
        // Awake runs before Start, so the game version is in place before any Start code reads it.
        ver_game = Application.version;
    }

    // Use this for initialization
    void Start()
    {
        if (Application.isEditor) Debug.Log(SystemInfo.deviceName);

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Must come before the code below, which calls through cs.
        cs = this;

        resPath = Application.persistentDataPath;

        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            os = "win";
        }
        else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
        {
            os = "mac";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            os = "ios";
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            os = "and";
        }

        try
        {
            // resPath has no trailing slash yet at this point, hence the explicit "/"; append mode
            // keeps earlier logs.
            sw = new StreamWriter(resPath + "/log.txt", true);
        }
        catch (Exception)
        {
            sw = null;
            Debug.Log("init log sw fail.");
        }

        // Settings must load before the music flag is read just below.
        GameSetting.Load();

        // Cached in a static, so later instances keep the first AudioSource found.
        if (audioMusic == null)
        {
            audioMusic = cs.gameObject.GetComponent<AudioSource>();
        }
        if (!GameSetting.music)
        {
            PauseMusic();
        }

        StrInfo.language = 0;
        // Parses the built-in string table from Resources with language 0, before any bundle is
        // available.
        InfoMgr<StrInfo>.Parse(Resources.Load<TextAsset>("wz_ui").text, false);

        if (resPath.Substring(resPath.Length - 1) != "/")
        {
            resPath += "/";
        }
        // The whole file text becomes the version, including any trailing newline it contains.
        if (File.Exists(resPath + "ver_res.txt"))
        {
            ver_res = File.ReadAllText(resPath + "ver_res.txt");
        }
        if (File.Exists(resPath + "ver_data.txt"))
        {
            ver_data = File.ReadAllText(resPath + "ver_data.txt");
        }
    }

	/// <summary>
	/// Updates the value in memory and on disk so Start picks it up on the next launch.
	/// </summary>
	public void SetVerResLocal(string resVer)
	{
		ver_res = resVer;
		File.WriteAllText(resPath + "ver_res.txt", ver_res);
	}

	public void SetVerDataLocal(string dataVer)
	{
		ver_data = dataVer;
		File.WriteAllText(resPath + "ver_data.txt", ver_data);
	}

    /// <summary>
    /// Throws a null reference until LoadABManifest has set abManifest.
    /// </summary>
    public string[] GetAllDependencies(string prefabName)
    {
        return abManifest.GetAllDependencies(prefabName);
    }

    // call this coroutine before need of other loading step.
    public IEnumerator LoadABManifest()
    {
        if (UnityEngine.Application.isEditor) Debug.Log(resPath + os);

        //can't use AssetBundle.GetAllAssetBundles() in web. unity bug.
        if (cs.AssetBundleNeedPrepare(os))
        {
            yield return StartCoroutine(cs.PrepareAssetBundle(os));
        }

        AssetBundle ab = LoadAssetBundle(os, false);
        if (UnityEngine.Application.isEditor) Debug.Log("ab=" + ab);

        abManifest = ab.LoadAsset("AssetBundleManifest") as AssetBundleManifest;

        yield return null;

        ab.Unload(false);
    }

    /// <summary>
    /// Loads five atlas bundles in sequence, each without caching; each atlas GameObject is pulled
    /// out and its bundle unloaded with false, so the atlases stay in memory while the bundles are
    /// released.
    /// </summary>
    public IEnumerator LoadNameTagAndBubble()
    {
        string abName = "nametag";
        if (cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(cs.PrepareAssetBundle(abName));
        }
        AssetBundle abNameTag = LoadAssetBundle(abName, false);
        if (abNameTag != null)
        {
            // Only this asset name is derived from the bundle name ("nametag" + "atlas"); the
            // other four use fixed names.
            atlasNameTag = abNameTag.LoadAsset<GameObject>(abName + "atlas").GetComponent<UIAtlas>();
            if (UnityEngine.Application.isEditor) Debug.Log("atlasNameTag loaded " + atlasNameTag.spriteList.Count);
            abNameTag.Unload(false);
        }

        abName = "bubble";
        if (cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(cs.PrepareAssetBundle(abName));
        }
        AssetBundle abBubble = LoadAssetBundle(abName, false);
        if (abBubble != null)
        {
            atlasBubble = abBubble.LoadAsset<GameObject>("BubbleNoArrowAtlas").GetComponent<UIAtlas>();
            if (UnityEngine.Application.isEditor) Debug.Log("atlasbubble loaded " + atlasBubble.spriteList.Count);
            abBubble.Unload(false);
        }

        abName = "atlas/itembigatlas";
        if (cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(cs.PrepareAssetBundle(abName));
        }
        AssetBundle abItem = LoadAssetBundle(abName, false);
        if (abItem != null)
        {
            atlasItem = abItem.LoadAsset<GameObject>("ItemBigAtlas").GetComponent<UIAtlas>();
            if (UnityEngine.Application.isEditor) Debug.Log("atlasitem loaded " + atlasItem.spriteList.Count);
            abItem.Unload(false);
        }

        abName = "atlas/itembigatlas1";
        if (cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(cs.PrepareAssetBundle(abName));
        }
        AssetBundle abItem1 = LoadAssetBundle(abName, false);
        if (abItem1 != null)
        {
            atlasItem1 = abItem1.LoadAsset<GameObject>("ItemBigAtlas1").GetComponent<UIAtlas>();
            if (UnityEngine.Application.isEditor) Debug.Log("atlasitem1 loaded " + atlasItem1.spriteList.Count);
            abItem1.Unload(false);
        }

        abName = "atlas/peticon";
        if (cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(cs.PrepareAssetBundle(abName));
        }
        AssetBundle abPetIcon = LoadAssetBundle(abName, false);
        if (abPetIcon != null)
        {
            atlasPetIcon = abPetIcon.LoadAsset<GameObject>("PetIcon").GetComponent<UIAtlas>();
            if (UnityEngine.Application.isEditor) Debug.Log("atlaspet loaded " + atlasPetIcon.spriteList.Count);
            abPetIcon.Unload(false);
        }
    }

	//in Android, can't read file from streamingAsset using File.
	public IEnumerator LoadMapDataFromFile(MapInfo info)
	{
		// LoadMapData receives a delegate that maps a map file name to its text, read from
		// resPath/mapdata/.
		info.LoadMapData((string mapFile)=>{
            return File.ReadAllText(resPath + "mapdata/" + mapFile);
		}, false);

		yield return null;
	}

	public IEnumerator LoadMapDataFromAssetBundle(MapInfo info)
	{
		string abName = "gamedata/mapdata";
		if (cs.AssetBundleNeedPrepare(abName))
		{
			yield return StartCoroutine(PrepareAssetBundle(abName));
		}
		// Opened with auto-unload, so the bundle stays cached only while it keeps being used
		// within half a second.
		AssetBundle ab = LoadAssetBundle(abName, true);

		info.LoadMapData((string mapFile)=>{
			TextAsset ta = ab.LoadAsset<TextAsset>(mapFile);
			string mapData = ta.text;
			if (UnityEngine.Application.isEditor) Debug.Log("MapData:" + mapData);
			return mapData;
		}, false);

		yield return null;
	}

    //可能会在加载中。
    public bool AssetBundleExist(string abName)
    {
		abName = abName.ToLower();
        return fileListRemote.Find(abName) != null;
    }

    /// <summary>
    /// Cases: no remote list means true (PrepareAssetBundle then logs and returns); a name absent
    /// from the remote list means false; matching md5 means false. Example: remote "a1" with local
    /// "a1" gives false, local "b2" or no local entry gives true.
    /// </summary>
    public bool AssetBundleNeedPrepare(string abName)
    {
		abName = abName.ToLower();
		if (fileListRemote == null)
        {
			return true;
        }

        var jf = fileListRemote.Find(abName);
        if (jf == null)
        {
            return false;
        }

        var jfLocal = fileListLocal.Find(abName);
        if (jfLocal != null)
		{
			if (jfLocal.md5 == jf.md5)
			{
				return false;
			}
		}

		return true;
    }

    // 给ab包赋一些网络URL。当使用的时候检查是否已加载，没有读取创建返回，否则从网络下载创建。
    public IEnumerator PrepareAssetBundle(string abName)
    {
        abName = abName.ToLower();

        if (fileListRemote == null)
        {
            if (UnityEngine.Application.isEditor) Debug.LogError("AssetBundleLoad before file list load " + abName);
            if (ShowDlErrorMsg) DlgMsg.Show("AssetBundleLoad before file list load " + abName, 10f);
            yield break;
        }

        var jf = fileListRemote.Find(abName);
        if (jf != null)
        {
            var jfLocal = fileListLocal.Find(abName);
            if (jfLocal != null)
            {
				if (jfLocal.md5 == jf.md5)
				{
					yield break;
				}
            }

            // Waiters return as soon as the other download finishes, without checking whether it
            // succeeded.
            if (assetsInDownloading.Contains(abName))
            {
                yield return new WaitUntil(() => {
                    return !assetsInDownloading.Contains(abName);
                });
                yield break;
            }
            assetsInDownloading.Add(abName);

            try
            {
                //检查本地文件。没有该文件或是md5不相同就从网上下载。

                bool bDownOK = false;
                // Example: remotePath ending in "ios/" and name "sound/x" request "ios/sound/x"
                // and write to resPath + "sound/x".
                var uwr = new UnityWebRequest(remotePath + abName);
                uwr.method = UnityWebRequest.kHttpVerbGET;
                string resultFile = resPath + abName;
                //确保目录存在。
                try
                {
                    // Creates the parent folder of the target file; a failure is only reported and
                    // the download is still attempted.
                    string path = resultFile.Substring(0, resultFile.LastIndexOf('/'));
                    Directory.CreateDirectory(path);
                }
                catch (Exception e)
                {
                    if (UnityEngine.Application.isEditor) Debug.Log(e.Message);
                    if (ShowDlErrorMsg) DlgMsg.Show(abName + " " + e.Message, 10f);
                }
                var dh = new DownloadHandlerFile(resultFile);
                // An aborted transfer deletes its partial file instead of leaving a truncated
                // bundle.
                dh.removeFileOnAbort = true;
                uwr.downloadHandler = dh;
                yield return uwr.SendWebRequest();

				if (!string.IsNullOrEmpty(uwr.error))
				{
                    if (UnityEngine.Application.isEditor)
                    {
                        Debug.Log(uwr.error);
                        Debug.Log(uwr.uri);
                        if (ShowDlErrorMsg)
                            DlgMsg.Show(abName + " " + uwr.error, 10f);
                    }
                    
                    if (!errorFiles.Contains(abName))
                    {
                        errorFiles.Add(abName);

                        if (ShowDlErrorMsg)
                            DlgMsg.Show(string.Format("{0}\n{1}", abName, uwr.error), 10f);
                    }
                    
                    if (ConstVal.GetVal("EnableBackupRes") > 0)
                    {
                        var uwrBackup = new UnityWebRequest(backupRemotePath + abName);
                        uwrBackup.method = UnityWebRequest.kHttpVerbGET;
                        string resultFileBackup = resultFile;
                        var dhBackup = new DownloadHandlerFile(resultFileBackup);
                        dhBackup.removeFileOnAbort = true;
                        uwrBackup.downloadHandler = dhBackup;
                        yield return uwrBackup.SendWebRequest();

                        // The backup counts as good only with no error and exactly jf.size bytes;
                        // otherwise bDownOK stays false and the local list is not updated.
                        if (string.IsNullOrEmpty(uwrBackup.error) && uwrBackup.isDone && Convert.ToInt32(uwrBackup.downloadedBytes) == jf.size)
                        {
                            bDownOK = true;
                            if (UnityEngine.Application.isEditor) Debug.LogError("DownFromBackupUrl ok. " + abName);
                        }
                        else
                        {
                            if (UnityEngine.Application.isEditor) Debug.LogError("DownFromBackupUrl fail. " + abName);
                            if (ShowDlErrorMsg)
                                DlgMsg.Show("DownFromBackupUrl fail. " + abName, 10f);

                        }
                    }
                }
                else if (uwr.isDone && Convert.ToInt32(uwr.downloadedBytes) == jf.size)
			    {
				    bDownOK = true;
			    }
				else
				{
                    if (UnityEngine.Application.isEditor) Debug.LogError("uwr.isDone=" + uwr.isDone);
                    if (UnityEngine.Application.isEditor) Debug.LogError("downloadedBytes=" + uwr.downloadedBytes + ", sizeInFile=" + jf.size);
                    if (ShowDlErrorMsg)
                        DlgMsg.Show("downloadedBytes=" + uwr.downloadedBytes + ", sizeInFile=" + jf.size, 10f);
                }

				if (bDownOK)
				{
					// Recording the remote entry with its md5 makes later AssetBundleNeedPrepare
					// calls return false; the whole local list is rewritten after each success.
					fileListLocal.Add(jf);
					try
					{
						File.WriteAllText(resPath + "filelistlocal.json", LitJson.JsonMapper.ToJson(fileListLocal));
					}
					catch (Exception e)
					{
                        if (UnityEngine.Application.isEditor) Debug.Log("WriteAllText " + resPath + "filelistlocal.json");
                        if (UnityEngine.Application.isEditor) Debug.Log(e.Message);
                        if (ShowDlErrorMsg)
                            DlgMsg.Show("WriteAllText " + resPath + "filelistlocal.json " + e.Message, 10f);
                    }
				}
            }
            finally
            {
                // Runs however the try block ends, including on an exception, so waiting
                // coroutines are released.
                assetsInDownloading.Remove(abName);
            }
        }

        yield break;
    }

    //关闭AB资源，自动加载的AB包一段事件后自动Unload。
    private void UnloadAssetBundles(float timeNow)
    {
        // Iterates a copy because removing entries from the dictionary while enumerating it would
        // throw.
        List<AssetBundleInfo> values = new List<AssetBundleInfo>(abTable.Values);
        foreach (AssetBundleInfo info in values)
        {
            // Example: a bundle last used at 10.0 s is unloaded by an Update at 10.6 s; a use at
            // 10.4 s resets loadTime so it survives until after 10.9 s. Unload(false) keeps assets
            // already taken from it.
            if (timeNow - info.loadTime > 0.5f)
            {
                info.ab.Unload(false);
                abTable.Remove(info.abName);
            }
        }
    }

    /// <summary>
    /// On a cache hit with bAutoUnload false the entry leaves the table and the caller becomes the
    /// owner who must unload it; with true the timer is refreshed. Auto-unloaded bundles must be
    /// used within about half a second. Returns null when the file is missing or loading throws.
    /// </summary>
    public AssetBundle LoadAssetBundle(string abName, bool bAutoUnload = true)
    {
		abName = abName.ToLower();

        if (abTable.ContainsKey(abName))
        {
            AssetBundleInfo info = abTable[abName];
            if (!bAutoUnload)
            {
                abTable.Remove(abName);
            }
			else
			{
				info.loadTime = Time.realtimeSinceStartup;
			}
			return info.ab;
		}

        bool bExist = false;
        try
        {
            bExist = File.Exists(resPath + abName);
        }
        catch (Exception e)
        {
            if (UnityEngine.Application.isEditor) Debug.LogError(abName + " exception:" + e.Message);
        }

        if (bExist)
        {
            try
            {
                AssetBundle ab = AssetBundle.LoadFromFile(resPath + abName);
                // Only auto-unload bundles are cached; others are returned to the caller
                // untracked.
                if (ab != null && bAutoUnload)
                {
                    AssetBundleInfo info = new AssetBundleInfo();
                    info.ab = ab;
                    info.abName = abName;
                    info.loadTime = Time.realtimeSinceStartup;
                    abTable.Add(abName, info);
                }
                return ab;
            }
            catch (Exception e)
            {
                if (UnityEngine.Application.isEditor) Debug.Log("loadassetbundle from file [" + resPath + abName + "]");
                if (UnityEngine.Application.isEditor) Debug.LogError(e.Message);
                if (UnityEngine.Application.isEditor) Debug.LogError(e);
                return null;
            }
        }

        Debug.Log("not exist file " + resPath + abName);
        return null;
    }

    public void SetPetHeadIcon(PetInfo petInfo, UISprite sprIcon)
    {
        StartCoroutine(SetPetBigIcon(petInfo, sprIcon));
    }

    public IEnumerator SetPetBigIcon(PetInfo petInfo, UISprite sprIcon)
    {
        // Example: id 7 with idex 2 uses the atlas named by CookieInfo and the sprite "007_2";
        // idex 0 gives just "007".
        string atlasName = "daldedorhead" + CookieInfo.GetInfo(petInfo.id, petInfo.idex).atlas;
        string atlasFile = "daldedor_icon/" + atlasName;
        if (cs.AssetBundleNeedPrepare(atlasFile))
        {
            yield return StartCoroutine(cs.PrepareAssetBundle(atlasFile));
        }
        UIAtlas atlas = null;
        AssetBundle ab = cs.LoadAssetBundle(atlasFile);
        if (ab != null)
        {
            atlas = ab.LoadAsset<GameObject>(atlasName).GetComponent<UIAtlas>();
        }
        try
        {
            // An atlas left null because the bundle was missing is still assigned, which clears
            // the sprite's atlas.
            sprIcon.atlas = atlas;
            sprIcon.spriteName = petInfo.id.ToString("D3");

            if (petInfo.idex > 0)
            {
                sprIcon.spriteName += "_" + petInfo.idex;
            }

            if (UnityEngine.Application.isEditor) Debug.Log("peticon=" + sprIcon.spriteName);
        }
        catch (Exception e)
        {
            Debug.Log("SetPetBigIconException:" + e.Message + "\n" + e.StackTrace);
        }
    }

	public void SetHonorFx(GameObject goParent, string honor)
	{
		StartCoroutine(SetRoleHonorFx(goParent, honor));
	}

	private IEnumerator SetRoleHonorFx(GameObject goParent, string honor)
	{
		// Example: honor "12" loads bundle "ch/ch12" and its prefab "ch12".
		string atlasName = "ch" + honor;
		if (os == "ios")
		{
			//307,308,309改为ch307_1。
			if (honor == "307" || honor == "308" || honor == "309")
			{
				atlasName = atlasName + "_1";
			}
		}
		string atlasFile = "ch/" + atlasName;
		if (cs.AssetBundleNeedPrepare(atlasFile))
		{
			yield return StartCoroutine(cs.PrepareAssetBundle(atlasFile));
		}
		GameObject prefab = null;
		AssetBundle ab = cs.LoadAssetBundle(atlasFile, true);
		if (ab != null)
		{
			prefab = ab.LoadAsset<GameObject>(atlasName);
		}
		if (prefab != null)
		{
			// Old effects are removed only when a new prefab was found, so a missing bundle leaves
			// the current effect in place.
			NGUITools.DestroyChildren(goParent.transform);
			//等一帧，延迟一下，防止闪烁。
			yield return null;
			
			GameObject goFx = GameObject.Instantiate(prefab, goParent.transform);
			if (goFx != null)
			{
				// Keeps the effect at the parent's origin.
				goFx.transform.localPosition = Vector3.zero;
			}
		}
	}

    /// <summary>
    /// Only downloads the background and the two pt bundles; nothing is loaded, and each is checked
    /// on its own.
    /// </summary>
    public IEnumerator PrepareFightBg(FightProxy fight)
    {
        string abName = "fight_bg/" + fight.field.GetBg();

        if (cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(cs.PrepareAssetBundle(abName));
        }
        abName = "fight_bg/" + fight.field.GetPt0();
        if (cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(cs.PrepareAssetBundle(abName));
        }
        abName = "fight_bg/" + fight.field.GetPt1();
        if (cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(cs.PrepareAssetBundle(abName));
        }
    }

	public IEnumerator LoadNpcTexture(int npcId, UITexture texNpc)
	{
        // Cleared first so the previous NPC's image is not shown while the download runs.
        texNpc.mainTexture = null;

		var infoBase = NpcBaseInfo.GetInfo(npcId);
		var info = NpcResInfo.GetInfo(infoBase.res_id);
		if (!string.IsNullOrEmpty(info.res_half))
		{
			string abName = "npc_half/" + info.res_half;
			if (cs.AssetBundleNeedPrepare(abName))
			{
				yield return StartCoroutine(cs.PrepareAssetBundle(abName));
			}
			AssetBundle ab = cs.LoadAssetBundle(abName);
			if (ab != null)
			{
				try
				{
					texNpc.mainTexture = ab.LoadAsset<Texture2D>(info.res_half);
					texNpc.MakePixelPerfect();
                    // Scale is set after MakePixelPerfect, so the texture shows at 0.3 of its
                    // native pixel size.
                    texNpc.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
				}
				catch (System.Exception e)
				{
					if (UnityEngine.Application.isEditor) Debug.Log("LoadNpcTexture " + npcId + "\n" + e.Message);
				}
			}
		}
	}

    void Update()
    {
        // Runs every frame, giving the half-second expiry of cached bundles.
        UnloadAssetBundles(Time.realtimeSinceStartup);
    }

    /// <summary>
    /// 只是播放循环音乐。
    /// </summary>
    public void PlayMusicLoop()
    {
        string music = GetCurLoopMusic();
        PlayMusic(music);
    }

    /// <summary>
    /// 使用完后卸载掉。
    /// </summary>
    /// <param name="music"></param>
    public void PlayMusic(string music)
    {
        if (UnityEngine.Application.isEditor) Debug.Log("PlayMusic " + music);

        // lastMusic is set before loading finishes, so a repeat request during a download, or
        // after a failed load, is ignored.
        if (lastMusic == music)
        {
            return;
        }

        lastMusic = music;
        StartCoroutine(DoPlayMusic(music));
    }

    private IEnumerator DoPlayMusic(string music)
    {
        if (music == "bgm000")
        {
            //127262613.mp3的bug，加载下来跳动明显。换成Resources下读取的。
            audioMusic.clip = Resources.Load(music) as AudioClip;
            audioMusic.Play();
            audioMusic.loop = true;
        }
        else
        {
            string abName = "music/" + music;
            if (cs.AssetBundleNeedPrepare(abName))
            {
                yield return StartCoroutine(PrepareAssetBundle(abName));
            }
            // Loaded without caching, so this coroutine owns the bundle and unloads it itself one
            // frame later; Unload(false) keeps the playing clip.
            AssetBundle ab = LoadAssetBundle(abName, false);

            if (ab != null)
            {
                //file name.
                audioMusic.clip = ab.LoadAsset<AudioClip>(music);
                audioMusic.Play();
                audioMusic.loop = true;
                yield return null;
                ab.Unload(false);
            }
        }
    }

    /// <summary>
    /// Priority: the current fight's music, then "bgm701" while DlgPetEvo is open, "bgm801" while
    /// DlgPvp is open, then the map's music, and finally "bgm000".
    /// </summary>
    public string GetCurLoopMusic()
    {
        string music = null;
        if (WorldProxy.instance.curFight != null)
        {
            music = WorldProxy.instance.curFight.music;
        }
        if (string.IsNullOrEmpty(music))
        {
            if (DlgPetEvo.cs != null)
            {
                music = "bgm701";
            }
            else if (DlgPvp.cs != null)
            {
                music = "bgm801";
            }
            else if (WorldProxy.instance.curMap != null)
            {
                music = WorldProxy.instance.curMap.info.music;
            }
        }

        if (string.IsNullOrEmpty(music))
        {
            music = "bgm000";
        }

        return music;
    }

    /// <summary>
    /// Names without '/' get the "sound/" folder; example "hit" becomes bundle "sound/hit".
    /// </summary>
    public static void PlaySnd(string snd)
    {
        string abName = snd;
        if (!snd.Contains("/"))
        {
            abName = "sound/" + snd;
        }
        cs.StartCoroutine(cs.PlaySound(abName));
    }

    public IEnumerator PlaySound(string abName)
    {
        if (GameSetting.snd)
        {
            if (cs.AssetBundleNeedPrepare(abName))
            {
                yield return StartCoroutine(PrepareAssetBundle(abName));
            }
            AssetBundle ab = cs.LoadAssetBundle(abName);
            if (ab != null)
            {
                // The asset name is everything after the first '/': "sound/hit" gives "hit",
                // "a/b/c" gives "b/c".
                string music = abName.Substring(abName.IndexOf('/') + 1);
                AudioClip ac = ab.LoadAsset<AudioClip>(music);
                if (ac != null)
                {
                    AudioSource.PlayClipAtPoint(ac, Vector3.zero);
                }
            }
        }
    }

    /// <summary>
    /// A variant sound such as "sound_pet/007_2" is used only when the remote list has it,
    /// otherwise "007"; that check needs fileListRemote to be loaded when idex is above zero.
    /// </summary>
    public IEnumerator PetCry(PetInfo pet)
    {
        if (GameSetting.snd)
        {
            string snd = pet.id.ToString("D3");

            if (pet.idex > 0)
            {
                snd = snd + "_" + pet.idex;
                if (fileListRemote.Find("sound_pet/" + snd) == null)
                {
                    snd = pet.id.ToString("D3");
                }
            }

            string abName = "sound_pet/" + snd;
            if (cs.AssetBundleNeedPrepare(abName))
            {
                yield return StartCoroutine(PrepareAssetBundle(abName));
            }
            AssetBundle ab = cs.LoadAssetBundle(abName);
            if (ab != null)
            {
                AudioClip ac = ab.LoadAsset<AudioClip>(snd);
                if (ac != null)
                {
                    AudioSource.PlayClipAtPoint(ac, Vector3.zero);
                }
            }
        }
    }

    /// <summary>
    /// Loads the manifest first because dependency lookups need it, then prepares each bundle
    /// listed in preload.txt together with all its manifest dependencies, one at a time.
    /// </summary>
    public IEnumerator DownloadFileForFirstRun()
    {
        yield return StartCoroutine(LoadABManifest());

        string fileName = "preload.txt";
        // Cuts remotePath at the last os tag: "res/ios/" with os "ios" gives "res/preload.txt".
        string uri = remotePath.Substring(0, remotePath.LastIndexOf(os)) + fileName;
        if (UnityEngine.Application.isEditor) Debug.Log(uri);
        var uwr = new UnityWebRequest(uri);
        uwr.method = UnityWebRequest.kHttpVerbGET;
        string resultFile = resPath + fileName;
        var dh = new DownloadHandlerFile(resultFile);
        dh.removeFileOnAbort = true;
        uwr.downloadHandler = dh;
        yield return uwr.SendWebRequest();

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            if (UnityEngine.Application.isEditor) Debug.Log(uwr.error);
        }
        else
        {
            if (UnityEngine.Application.isEditor) Debug.Log("Download saved to: " + resultFile);
            var preloadList = File.ReadAllLines(resultFile);
            foreach (string fil in preloadList)
            {
                // Trims spaces and line breaks so blank lines are skipped and names match list
                // entries.
                string abName = fil.Trim(new char[] { ' ', '\n', '\r' });
                if (!string.IsNullOrEmpty(abName))
                {
                    if (cs.AssetBundleNeedPrepare(abName))
                    {
                        yield return StartCoroutine(PrepareAssetBundle(abName));
                    }
                    string[] deps = GetAllDependencies(abName);
                    foreach (string dep in deps)
                    {
                        if (cs.AssetBundleNeedPrepare(dep))
                        {
                            yield return StartCoroutine(PrepareAssetBundle(dep));
                        }
                    }
                }
            }
        }
    }

    public IEnumerator DownloadGameData(string remoteVer)
    {
        if (UnityEngine.Application.isEditor) Debug.Log("DownloadGamedata");
        string gamedataFileName = "gamedata.zip";
        // Example: remoteVer "5" downloads "gamedata5.zip" from the parent of the os folder and
        // saves it locally as gamedata.zip.
        string remoteGameData = "gamedata" + remoteVer + ".zip";
        string uri = remotePath.Substring(0, remotePath.LastIndexOf(os)) + remoteGameData;
        if (UnityEngine.Application.isEditor) Debug.Log(uri);
        var uwr = new UnityWebRequest(uri);
        uwr.method = UnityWebRequest.kHttpVerbGET;
        string resultFile = resPath + gamedataFileName;
        var dh = new DownloadHandlerFile(resultFile);
        dh.removeFileOnAbort = true;
        uwr.downloadHandler = dh;
        yield return uwr.SendWebRequest();

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            if (UnityEngine.Application.isEditor) Debug.Log(uwr.error);
        }
        else
        {
            DlgBusy.Show("基础数据下载完成，正在解压……");
            // Yields one frame so the busy dialog is drawn before the blocking unzip.
            yield return null;
            if (UnityEngine.Application.isEditor) Debug.Log("Download saved to: " + resultFile);
            UnzipFile(resultFile, resPath);
			// The data version is saved only after unzipping, so a failed download leaves the old
			// version and the next check retries.
			SetVerDataLocal(remoteVer);
        }
    }

    public IEnumerator DownloadListFile()
    {
        var uwr = new UnityWebRequest(remotePath + "filelist.json");
        uwr.method = UnityWebRequest.kHttpVerbGET;
        string resultFile = resPath + "filelist.json";
        // Downloads to a .tmp file and copies it over only on success, so a failed request keeps
        // the previous filelist.json.
        var dh = new DownloadHandlerFile(resultFile + ".tmp");
        dh.removeFileOnAbort = true;
        uwr.downloadHandler = dh;
        yield return uwr.SendWebRequest();

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            if (UnityEngine.Application.isEditor) Debug.Log(uwr.error);
            File.Delete(resultFile + ".tmp");
        }
        else
        {
            File.Copy(resultFile + ".tmp", resultFile, true);
            File.Delete(resultFile + ".tmp");
            if (UnityEngine.Application.isEditor) Debug.Log("Download saved to: " + resultFile);
            // Only the file on disk and the version change; LoadListFile must be called afterwards
            // for the new list to be used.
            SetVerResLocal(ServerListMgr.instance.res_ver);
        }
    }

    public IEnumerator DownloadActivityFile(string fileName)
    {
        if (UnityEngine.Application.isEditor) Debug.Log("DownloadActivityFile " + fileName);
        string uri = remotePath.Substring(0, remotePath.LastIndexOf(os)) + "activity/" + fileName;
        if (UnityEngine.Application.isEditor) Debug.Log(uri);
        var uwr = new UnityWebRequest(uri);
        uwr.method = UnityWebRequest.kHttpVerbGET;
        string resultFile = resPath + "activity/" + fileName;
        if (!Directory.Exists(Path.GetDirectoryName(resultFile)))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(resultFile));
        }
        var dh = new DownloadHandlerFile(resultFile);
        dh.removeFileOnAbort = true;
        uwr.downloadHandler = dh;
        yield return uwr.SendWebRequest();

        // On failure the partial file is deleted, so a later SetActivityTexture tries the download
        // again.
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            if (UnityEngine.Application.isEditor) Debug.Log(uwr.error);
            File.Delete(resultFile);
        }
        else
        {
            if (UnityEngine.Application.isEditor) Debug.Log("Download saved to: " + resultFile);
        }
    }

    public IEnumerator SetActivityTexture(UITexture tex, string texFile)
    {
        if (!File.Exists(resPath + "activity/" + texFile))
        {
            yield return StartCoroutine(DownloadActivityFile(texFile));
        }
        var url = "file://" + resPath + "activity/" + texFile;
        url = url.Replace("\\", "/");

        var www = new WWW(url);
        yield return www;
        // If the download failed the file is missing, WWW reports an error and the texture is left
        // unchanged.
        if (string.IsNullOrEmpty(www.error))
        {
            tex.mainTexture = www.texture;
        }
        else
        {
            if (UnityEngine.Application.isEditor) Debug.Log(www.error);
        }
    }

    /// <summary>
    /// Any exception, such as a missing filelist.json or invalid JSON, is only logged; if the
    /// remote list parses but the local one fails, the local list keeps its previous value.
    /// </summary>
    public void LoadListFile()
    {
        try
        {
            fileListRemote = JsonMapper.ToObject<JsonFileList>(
                File.ReadAllText(resPath + "filelist.json"));

            if (File.Exists(resPath + "filelistlocal.json"))
            {
                fileListLocal = JsonMapper.ToObject<JsonFileList>(
                    File.ReadAllText(resPath + "filelistlocal.json"));
            }
            else
            {
                fileListLocal = new JsonFileList();
            }
        }
        catch (Exception e)
        {
            if (UnityEngine.Application.isEditor) Debug.Log(e.Message);
        }
    }

    /// <summary>
    /// Returns null on any read error, so callers must check.
    /// </summary>
    public static string LoadStaticTableContent(string tableName)
    {
        try
        {
            string path = resPath + "static_table/" + tableName;

            return File.ReadAllText(path);
        }
        catch (Exception)
        {
            if (UnityEngine.Application.isEditor) Debug.LogError("file error. " + resPath + "static_table/" + tableName);
        }
        return null;
    }

    public static void UnzipFile(string filePath, string directoryName)
    {
        UnzipData(File.OpenRead(filePath), directoryName);
    }

    /// <summary>
    /// Compares full paths with a trailing separator, so "/data/abc/x" is not counted as inside
    /// "/data/ab"; the comparison is case-sensitive.
    /// </summary>
    static private bool IsInsideDirectory(string path, string directoryName)
    {
        string root = Path.GetFullPath(directoryName);
        if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
        {
            root += Path.DirectorySeparatorChar;
        }
        return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
    }

    /// <summary>
    /// Creates missing parents first, walking up one level per call.
    /// </summary>
    static private void CreateDirectoryRecursion(string directoryName)
    {
        if (!Directory.Exists(directoryName))
        {
            if (!Directory.Exists(Path.GetDirectoryName(directoryName)))
            {
                CreateDirectoryRecursion(Path.GetDirectoryName(directoryName));
            }
            Directory.CreateDirectory(directoryName);
        }
    }

    //更新所有中而不同的资源文件。
    public List<JsonFileInList> AllResNeedDownload()
    {
        List<JsonFileInList> list = new List<JsonFileInList>();
        foreach (var jf in fileListRemote.files)
        {
            var jfld = fileListLocal.Find(jf.name);
            if (jfld != null)
            {
                if (jfld.md5 != jf.md5)
                {
                    list.Add(jf);
                }
            }
            else
            {
                list.Add(jf);
            }
        }

        return list;
    }

    public static void UnzipData(Stream zipDataStream, string directoryName)
    {
		// This is a static SharpZipLib setting, so it also applies to any later zip reading in the
		// process.
		ICSharpCode.SharpZipLib.Zip.ZipConstants.DefaultCodePage = 0;
		ICSharpCode.SharpZipLib.Zip.ZipInputStream s = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(zipDataStream);
		  
		CreateDirectoryRecursion(directoryName);
		ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry;
		while ((theEntry = s.GetNextEntry()) != null)
		{
            // Entry names are lower-cased so the extracted files match the lower-cased names used
            // for lookups.
            string fileName = theEntry.Name.ToLower();

			if (UnityEngine.Application.isEditor) Debug.Log("file in zip " + fileName);

            if (directoryName.EndsWith("/"))
            {
                fileName = directoryName + fileName;
            }
            else
            {
                fileName = directoryName + "/" + fileName;
            }

            // Entries whose resolved path would fall outside the target folder are skipped.
            if (!IsInsideDirectory(fileName, directoryName))
            {
                if (UnityEngine.Application.isEditor) Debug.LogError("skip file outside unzip folder " + theEntry.Name);
                continue;
            }
            
            if (!Directory.Exists(Path.GetDirectoryName(fileName)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            }

			// Directory entries need nothing beyond the folder creation above.
			if (theEntry.IsDirectory)
			{
			}
			else
			{
				if (UnityEngine.Application.isEditor) Debug.Log("unzip file " + fileName);

				FileStream streamWriter = File.Create(fileName);
				int size = 1024*4;
				byte[] data = new byte[size];
				while (true)
				{
					// Copies the current entry in 4 KB chunks; Read returns 0 at the end of the
					// entry.
					int count = s.Read(data, 0, size);
					if (count > 0)
					{
						streamWriter.Write(data, 0, count);
					}
					else
					{
						break;
					}
				}
				streamWriter.Close();
			}
		}
		s.Close();
    }

    //多层叠加。每层有加载与没有加载两种模式。
    public void SetRoleLihuiRes(RoleLihuiInDlg rli, RoleLihuiData lihuiPreview)
    {
        var texPreview = rli.texPreview;
        var texPreview6_2 = rli.texPreview6_2;
        
        for (var i = 0; i < lihuiPreview.lihui.Length; i++)
        {
            if (lihuiPreview.lihui[i] > 0)
            {
                LihuiInfo info = LihuiInfo.GetInfo(lihuiPreview.lihui[i]);

                string abName = "role_photo/" + info.res[0];
                texPreview[i].mainTexture = Resources.Load<Texture2D>("role_photo/" + info.res[0]);
                texPreview[i].MakePixelPerfect();

                if (info.part == 6)
                {
                    abName = "role_photo/" + info.res[1];
                    texPreview6_2.mainTexture = Resources.Load<Texture2D>("role_photo/" + info.res[1]);
                    texPreview6_2.MakePixelPerfect();
                }
            }
            else
            {
                texPreview[i].mainTexture = null;
            }
        }
        // The shared parent of the layers is shown only after every layer is assigned.
        texPreview[0].transform.parent.gameObject.SetActive(true);
    }

    public void SetRoleLihui(RoleLihuiInDlg rli, RoleLihuiData lihuiPreview)
    {
        StartCoroutine(LoadRoleLihui(rli, lihuiPreview));
    }

    /// <summary>
    /// Same layering as SetRoleLihuiRes but from bundles, also placing each layer at the info x/y
    /// offsets; the UI can be destroyed during a download, so each access sits in its own try block
    /// and errors are logged instead of ending the loop.
    /// </summary>
    private IEnumerator LoadRoleLihui(RoleLihuiInDlg rli, RoleLihuiData lihuiPreview)
    {
        var texPreview = rli.texPreview;
        var texPreview6_2 = rli.texPreview6_2;

        for (var i = 0; i < lihuiPreview.lihui.Length; i++)
        {
            if (lihuiPreview.lihui[i] > 0)
            {
                LihuiInfo info = LihuiInfo.GetInfo(lihuiPreview.lihui[i]);

                string abName = "role_photo/" + info.res[0];
                if (cs.AssetBundleNeedPrepare(abName))
                {
                    yield return StartCoroutine(cs.PrepareAssetBundle(abName));
                }
                AssetBundle ab = cs.LoadAssetBundle(abName);
                try
                {
                    if (rli != null)
                    {
                        if (ab != null)
                        {
                            texPreview[i].mainTexture = ab.LoadAsset<Texture2D>(info.res[0]);
                            texPreview[i].MakePixelPerfect();
                            texPreview[i].transform.localPosition = new Vector3(info.x, info.y, 0);
                        }
                        else
                        {
                            // A missing bundle clears the layer instead of keeping the previous
                            // image.
                            texPreview[i].mainTexture = null;
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }

                if (info.part == 6)
                {
                    abName = "role_photo/" + info.res[1];
                    if (cs.AssetBundleNeedPrepare(abName))
                    {
                        yield return StartCoroutine(cs.PrepareAssetBundle(abName));
                    }
                    AssetBundle ab1 = cs.LoadAssetBundle(abName);
                    try
                    {
                        if (rli != null)
                        {
                            if (ab1 != null)
                            {
                                texPreview6_2.mainTexture = ab1.LoadAsset<Texture2D>(info.res[1]);
                                texPreview6_2.MakePixelPerfect();
                                texPreview6_2.transform.localPosition = new Vector3(info.x2, info.y2, 0);
                            }
                            else
                            {
                                texPreview6_2.mainTexture = null;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.Message);
                    }
                }
            }
            else
            {
                try
                {
                    if (rli != null)
                        texPreview[i].mainTexture = null;
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }
            }
        }
        try
        {
            if (rli != null)
                texPreview[0].transform.parent.gameObject.SetActive(true);
        }
        catch (Exception e)
        {
            Debug.LogError("lihuiInDlg destroyed " + e.Message);
        }
    }

    /// <summary>
    /// Downloads a file to the same relative path under resPath, from the parent of the os folder,
    /// only when it does not exist yet; a failed request deletes the partial file.
    /// </summary>
    IEnumerator DownloadFile(string fileName)
    {
        if (UnityEngine.Application.isEditor) Debug.Log("DownloadGamedata");
        string resultFile = resPath + fileName;
        bool bNeedDownload = true;
        if (File.Exists(resultFile))
        {
            bNeedDownload = false;
        }

        if (bNeedDownload)
        {
            //根据需要创建目录。
            if (!Directory.Exists(Path.GetDirectoryName(resultFile)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(resultFile));
            }
            string uri = remotePath.Substring(0, remotePath.LastIndexOf(os)) + fileName;
            if (UnityEngine.Application.isEditor) Debug.Log(uri);
            var uwr = new UnityWebRequest(uri);
            uwr.method = UnityWebRequest.kHttpVerbGET;
            
            var dh = new DownloadHandlerFile(resultFile);
            dh.removeFileOnAbort = true;
            uwr.downloadHandler = dh;
            yield return uwr.SendWebRequest();

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                if (UnityEngine.Application.isEditor) Debug.Log(uwr.error);
                File.Delete(resultFile);
            }
            else
            {
                if (UnityEngine.Application.isEditor) Debug.Log("Download saved to: " + resultFile);
            }
        }
        else
        {
            if (UnityEngine.Application.isEditor) Debug.Log("file exist. no down." + fileName);
        }
    }

    /// <summary>
    /// Same as SetActivityTexture, but the file sits directly under resPath.
    /// </summary>
    public IEnumerator SetDownloadTexture(UITexture tex, string texFile)
    {
        if (!File.Exists(resPath + texFile))
        {
            yield return StartCoroutine(DownloadFile(texFile));
        }
        var url = "file://" + resPath + texFile;
        url = url.Replace("\\", "/");

        var www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            tex.mainTexture = www.texture;
        }
        else
        {
            if (UnityEngine.Application.isEditor) Debug.Log(www.error);
        }
    }
}
