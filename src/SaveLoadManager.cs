/*
 * Gathers the state of registered saveable objects into one save, writes it as a zip holding an
 * HMAC-MD5-stamped JSON entry plus one binary entry per pack id, and reads such zips back into a
 * CookingSave whose packs then pull their binary data by id. Saveables register with a priority
 * and are packed in ascending priority order; Initialize registers a version pack and Deinitialize
 * removes it. A shared sheet file in the save folder caches one thumbnail record per save name.
 * That sheet is loaded lazily into the Sheet field and written back after each save or copy, and a
 * screenshot with the same base name is stored next to each save. Save files are looked up across
 * the primary, secondary and application roots, and SaveSerializationBinder restricts the type
 * names in the JSON on load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using static CS.GUI.GUISaveLoad;
using Newtonsoft.Json;
using DG.Tweening;
using Ionic.Zip;
using Newtonsoft.Json.Linq;
using Shelter;
using UnityEngine;
using LanleTix;
using CS.ChaosTool;
using Initialization;
using Pizza;
using SaveLoad;
using ZipEntry = Ionic.Zip.ZipEntry;
using WI;

/// <summary>
/// Save and QuickSave return early, without raising Saved, when the game state has the Leaderboards
/// flag, when the chaos tool is active or when saving is disabled.
/// </summary>
public class SaveLoadManager : ISaveLoadManager, IInitializable
{
    /// <summary>
    /// Raised at the start of LoadZip, before the archive is opened, so it fires even if reading
    /// then fails.
    /// </summary>
    public event Action BeforeLoad;
    /// <summary>
    /// Raised only at the very end of Save, after the zip, sheet and screenshot; QuickSave's
    /// tutorial path and CopySave do not raise it.
    /// </summary>
    public event Action Saved;

    /// <summary>
    /// Save adds this prefix to names in sandbox states and strips it elsewhere, so a sandbox save
    /// and a normal save of the same name keep separate files.
    /// </summary>
    public const string SANDBOX_SAVE_PREFIX = "[Sandbox] ";

    [SerializeField] private string SaveName = "defaultSave";

    /// <summary>
    /// Screenshot resolution used by Save; the components are cast to int when rendering.
    /// </summary>
    private readonly Vector2 ScreenshotSaveSize = new(1280, 720);

    private string saveFileExtension = ".cssave";
    private string screenshotExtension = ".jpg";
    private string sheetFileName = "sheet_v1.json";

    public string ScreenshotExtension => screenshotExtension;
    public string SaveFileExtension => saveFileExtension;

    /// <summary>
    /// Cached thumbnail sheet; null until LoadSheet runs, which every reader here calls lazily.
    /// </summary>
    private SaveSheet Sheet;

    private VersionSaveSaveable versionSaveSaveable = new VersionSaveSaveable();

    public bool SavingDisabled { get; private set; }

    public void EnableSaving() => SavingDisabled = false;

    public void DisableSaving() => SavingDisabled = true;

    /// <summary>
    /// Every id handed out by GetGlobalId, checked there to avoid repeats.
    /// </summary>
    public List<int> globalIds = new List<int>();
    /// <summary>
    /// Registered saveables keyed by their SavePriority as read at registration, so a later change
    /// to the priority is not seen. GetSave re-sorts this list by key before packing.
    /// </summary>
    private List<KeyValuePair<int, ISaveable>> toSave = new List<KeyValuePair<int, ISaveable>>();

    /// <summary>
    /// TypeNameHandling.All writes a $type for every object so packs deserialize to their concrete
    /// classes, and the binder limits which of those names may be loaded back. Nulls are omitted,
    /// and reference loops are skipped instead of throwing.
    /// </summary>
    private JsonSerializerSettings settings = new()
    {
        TypeNameHandling = TypeNameHandling.All,
        NullValueHandling = NullValueHandling.Ignore,
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        SerializationBinder = new SaveSerializationBinder(),
    };
    
    public List<int> GlobalIds => globalIds;

    public JsonSerializerSettings Settings => settings;

    public bool Initialized { get; private set; }

    /// <summary>
    /// Registers the version pack before flagging the manager initialized, then calls the callback
    /// synchronously.
    /// </summary>
    public void Initialize(Action initialized)
    {
        RegisterToSave(versionSaveSaveable);

        Initialized = true;
        initialized?.Invoke();
    }

    public void Deinitialize()
    {
        UnregisterFromSave(versionSaveSaveable);
		
        Initialized = false;
    }

    /// <summary>
    /// Draws random ids until one is not in globalIds, so ids are unique within this manager's
    /// list; int.MinValue is never returned, which leaves it free as the no-binary-data id that
    /// VersionSave reports.
    /// </summary>
    public int GetGlobalId()
    {
        int id = int.MinValue;
        
        do
        {
            id = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue);
        } while (globalIds.Contains(id) || id == int.MinValue);
        
        globalIds.Add(id);

        return id;
    }

    /// <summary>
    /// Rejects a second registration of the same instance, compared by reference, with an error
    /// log; distinct instances of one type are all kept.
    /// </summary>
    public void RegisterToSave(ISaveable saveable)
    {
        foreach (KeyValuePair<int, ISaveable> pair in toSave)
        {
            if (pair.Value == saveable)
            {
                Debug.LogError($"Fatal error! Trying to add duplicate of {saveable} to save collection.");
                return;
            }
        }

        toSave.Add(new KeyValuePair<int, ISaveable>(saveable.SavePriority, saveable));
    }

    /// <summary>
    /// Replaces at most one earlier entry whose runtime type equals this one's exactly; subclasses
    /// do not count as the same type.
    /// </summary>
    public void RegisterToSaveAsUnique(ISaveable saveable)
    {
        if (toSave.Any(x => x.Value.GetType().Equals(saveable.GetType())))
        {
            toSave.Remove(toSave.Find(x => x.Value.GetType().Equals(saveable.GetType())));
        }
        
        toSave.Add(new KeyValuePair<int, ISaveable>(saveable.SavePriority, saveable));
    }
    
    public void UnregisterFromSave(ISaveable saveable)
    {
        // When nothing matches, SingleOrDefault yields a pair with a null Value, which the check
        // below skips.
        var pair = toSave.SingleOrDefault(x => x.Value == saveable);
        if (!pair.Equals(default(KeyValuePair<int, ISaveable>)))
            toSave.Remove(pair);
    }

    /// <summary>
    /// fileName has no extension; the file lands at SavePath plus additionalPath, possibly renamed
    /// by the sandbox prefix rule below.
    /// </summary>
    public void Save(string fileName, string additionalPath = "")
    {
        if (GameManager.Me.GameState.HasFlag(GameState.Leaderboards))
        {
            Debug.LogErrorFormat("[SaveLoadManager] Saves are disabled for mode: {0}", GameManager.Me.GameState.ToString());
            return;
        }
        if (ChaosTool.Active || SavingDisabled)
            return;

        CreateDirectoryIfNotExist(Game.Saves.SavePath + additionalPath);

        string realSaveName = fileName;
        try
        {
            // Baking, pizza and PelneLor states keep the name as given; in other states the
            // sandbox flag decides the prefix. Example: 'Day 3' saved in a sandbox state becomes
            // '[Sandbox] Day 3', and '[Sandbox] Day 3' saved outside sandbox becomes 'Day 3'.
            if (GameManager.Me.GameState != GameState.Baking && GameManager.Me.GameState != GameState.BakingSandbox
                && GameManager.Me.GameState != GameState.PelneLor
                && GameManager.Me.GameState != GameState.Pizza && GameManager.Me.GameState != GameState.PizzaSandbox)
            {
                if (GameManager.Me.GameState.HasFlag(GameState.Sandbox))
                {
                    if (fileName.Length < SANDBOX_SAVE_PREFIX.Length || fileName.Substring(0, SANDBOX_SAVE_PREFIX.Length) != SANDBOX_SAVE_PREFIX)
                        realSaveName = SANDBOX_SAVE_PREFIX + fileName;
                }
                else
                {
                    // The strict greater-than here means a name equal to the bare prefix is left
                    // unchanged.
                    if (fileName.Length > SANDBOX_SAVE_PREFIX.Length && fileName.Substring(0, SANDBOX_SAVE_PREFIX.Length) == SANDBOX_SAVE_PREFIX)
                        realSaveName = fileName.Substring(SANDBOX_SAVE_PREFIX.Length); 
                }
            }
        } 
        catch (NullReferenceException e)
        {
            Debug.LogError("SaveLoadManager.Save: SandboxManager.Me is null");
            Debug.LogException(e);
        }

        // When the name was changed, the file under the old name is deleted so the save does not
        // exist under both names; this looks only in SavePath itself, not under additionalPath.
        if (fileName != realSaveName)
        {
            RemoveSaveFile(Game.Saves.SavePath + "/" + fileName);
        }

        // The full state is packed, not just the default-save subset.
        CookingSave cs = GetSave(false);
        if (Sheet == null)
            LoadSheet();

        Texture2D screenshotForSave;

		try
		{
			// -1 marks a status that does not apply to the current mode; 1 and 0 mean yes and no.
			// timeStatus is 1 when recipe time is not constrained.
			int menuStatus = -1;
			int timeStatus = -1;

			if (LanleTix.Extensions.IsNotNull(GameManager.Me))
			{
				if (GameManager.Me.GameState.HasFlag(GameState.Career))
				{
					menuStatus = Game.CurrentClassicGameService.MenuService.IsMenuEnabled ? 1 : 0;
					timeStatus = Game.CurrentClassicGameService.StandardTime.IsRecipeTimeConstrained == false ? 1 : 0;
				}
				if (GameManager.Me.GameState.HasFlag(GameState.Pizza))
				{
					menuStatus = Game.CurrentPizzaGameService.CustomMenuService.IsMenuEnabled ? 1 : 0;
				}
			}
			// The thumbnail is keyed by the bare save name without additionalPath, so saves of one
			// name in different subfolders share an entry.
			Sheet.thumbnails[realSaveName] = new SaveSheet.Thumbnail(PlayerStats.Me.DayNum, PlayerStats.Me.Cash, TemporalSingleton<RecipesManager>.Me.ServeTime, PlayerStats.Me.fame, PlayerStats.Me.fameLevel, menuStatus, timeStatus);
		}
		catch (NullReferenceException e)
		{
			Debug.LogError("SaveLoadManager.Save: Sheet is null");
			Debug.LogException(e);
		}

		// SaveInternal stamps cs.md5 and returns the JSON for the zip's JSON entry; the binary
		// entries come from the same cs.
		WriteZip(Game.Saves.SavePath + additionalPath + "/" + realSaveName + saveFileExtension, SaveInternal(cs), cs);
        SaveSheet();

        screenshotForSave = null;
        try
        {
            // The screenshot is taken after the zip and sheet are written, so a rendering failure
            // is logged but leaves the save itself written.
            screenshotForSave = PhotoModeEffects.RenderMainCameraToTexture2DWithResolution((int) ScreenshotSaveSize.x, (int) ScreenshotSaveSize.y, FpsCamera.Me.normalCamera, FpsCamera.Me.uiCamera);
            PhotoModeEffects.SaveScreenshotToPath(screenshotForSave, Game.Saves.SavePath + additionalPath + "/" + realSaveName + screenshotExtension);
        }
        catch (NullReferenceException e)
        {
            Debug.LogError("SaveLoadManager.Save: Save image throws null");
            Debug.LogErrorFormat("FPSCamera.Me: {0}", FpsCamera.Me);
            if (FpsCamera.Me != null)
            {
                Debug.LogErrorFormat("FPSCamera.Me.normalCamera: {0}", FpsCamera.Me.normalCamera);
                Debug.LogErrorFormat("FPSCamera.Me.uiCamera: {0}", FpsCamera.Me.uiCamera);
            }

            Debug.LogErrorFormat("Image Texture2D: {0}", screenshotForSave);
            Debug.LogException(e);
        }

        if (Saved != null)
        {
            Saved();
        }
	}

    /// <summary>
    /// Sorts toSave ascending by priority; OrderBy is stable, so equal priorities keep registration
    /// order. It then asks each saveable for its pack and drops null packs. With isDefaultSave set,
    /// only saveables flagged SaveInDefaultSave are packed. BeforeSave on the assembled save runs
    /// last.
    /// </summary>
    private CookingSave GetSave(bool isDefaultSave)
    {
        toSave = toSave.OrderBy(x => x.Key).ToList();

        CookingSave cs = new CookingSave();
        foreach (var saveable in toSave)
        {
            if (isDefaultSave && !saveable.Value.SaveInDefaultSave) continue;
            ISavePack btc = saveable.Value.SaveYourself();
            if (btc != null)
                cs.toSave.Add(btc);
        }

        cs.BeforeSave();

        return cs;
    }

    /// <summary>
    /// fromPath may carry the save extension or not; it is removed if present so both the save and
    /// its screenshot can be copied by appending extensions. Existing files named copyName are
    /// overwritten, and the returned path has no extension.
    /// </summary>
    public string CopySave(string fromPath, string copyName)
    {
        string destPath = Game.Saves.SavePath + "/" + copyName;
        if (fromPath.Contains(Game.SaveLoadManager.SaveFileExtension))
        {
            fromPath = Path.ChangeExtension(fromPath, null);
        }

        File.Copy(fromPath + Game.SaveLoadManager.SaveFileExtension, destPath + Game.SaveLoadManager.SaveFileExtension, true);
        File.Copy(fromPath + Game.SaveLoadManager.ScreenshotExtension, Game.Saves.SavePath + "/" + copyName + Game.SaveLoadManager.ScreenshotExtension, true);

        if (Sheet == null)
            LoadSheet();
        try
        {
            if (!Sheet.thumbnails.ContainsKey(copyName))
            {
                Sheet.thumbnails.Add(copyName, null);
            }

            // The copy shares the source's thumbnail object, looked up by the source file name
            // without extension.
            Sheet.thumbnails[copyName] = Sheet.thumbnails[Path.GetFileName(fromPath)];
        }
        catch (NullReferenceException e)
        {
            Debug.LogError("SaveLoadManager.Save: Sheet is null");
            Debug.LogException(e);
        }
        SaveSheet();

      return destPath;
    }

    /// <summary>
    /// Writes content as plain text with the save extension and no zip; Load&lt;T&gt; is the
    /// matching reader.
    /// </summary>
    public void SaveObjects(string fileName, string content)
    {
        CreateDirectoryIfNotExist(Game.Saves.SavePath);
        using (StreamWriter sw = new StreamWriter(Game.Saves.SavePath + "/" + fileName + saveFileExtension))
        {
            sw.WriteLine(content);
        }
    }

    /// <summary>
    /// path is full and without extension. The screenshot is deleted only when a save file was
    /// deleted, and the result reports only the save file.
    /// </summary>
    public bool RemoveSaveFile(string path)
    {
        bool anyDeleted = false;

        string savePath = path + saveFileExtension;
        if (SaveFileExists(path))
        {
            File.Delete(savePath);
            anyDeleted = true;
        }

        string screenshotPath = path + screenshotExtension;
        if (anyDeleted && File.Exists(screenshotPath))
        {
            File.Delete(screenshotPath);
        }

        return anyDeleted;
    }

    /// <summary>
    /// Entry 'JSON' holds the serialized save, and each pack that reports binary data adds an entry
    /// named by its id in decimal; LoadZip parses those names back to ints.
    /// ParallelDeflateThreshold -1 makes DotNetZip compress without parallel deflate.
    /// </summary>
    public void WriteZip(string fullPath, string json, CookingSave cs)
    {
        using(var zip = new ZipFile())
        {
            zip.ParallelDeflateThreshold = -1;
            zip.AddEntry("JSON", json);
            foreach (ISavePack sp in cs.toSave)
            {
                if (sp.BinaryData(out int id, out byte[] data))
                {zip.AddEntry(id.ToString(), data);}
            }
            zip.Save(fullPath);
        }

    }

    /// <summary>
    /// Tutorials do not serialize the live state: the newest save found in the tutorial's subfolder
    /// is copied over 'quicksave'. Other modes save under a mode-tagged name, which Save may still
    /// prefix or strip by its sandbox rule.
    /// </summary>
    public void QuickSave()
    {
        if (GameManager.Me.GameState.HasFlag(GameState.Leaderboards))
        {
            Debug.LogErrorFormat("[SaveLoadManager] Saves are disabled for mode: {0}", GameManager.Me.GameState.ToString());
            return;
        }
        if (ChaosTool.Active || SavingDisabled)
            return;

        bool isTutorial = FirstPlayTutorial.Active;
        bool isPizzaTutorial = TemporalSingleton<PizzaTutorialController>.Me != null && TemporalSingleton<PizzaTutorialController>.Me.Active;
        bool isShelterTutorial = Game.CurrentShelterGameService?.Tutorial?.IsActive == true;

        if (isTutorial || isPizzaTutorial || isShelterTutorial)
        {
            string postfix = string.Empty;
            if(FirstPlayTutorial.Active)
                postfix = "/FD";
            else if(TemporalSingleton<PizzaTutorialController>.Me != null && TemporalSingleton<PizzaTutorialController>.Me.Active)
                postfix = "/PT";
            else if (Game.CurrentShelterGameService?.Tutorial?.IsActive == true)
                postfix = "/ST"; //Shelter Tutorial
		    // Descending creation time means the newest file with the save extension wins; the
		    // first active tutorial in the order above picks the folder.
		    var quickSavePath = GetFirstSave(postfix, true);
            CopySave(quickSavePath, "quicksave");
            
            // save quicksave differently if it's a tutorial day / tutorial day from expansion / expansion tutorial day
            return;
        }

        if (GameManager.Me.GameState == GameState.Baking)
        {
            Save("[Cookies] quicksave");
            return;
        }

        if (GameManager.Me.GameState == GameState.BakingSandbox)
        {
            Save("[CookiesSandbox] quicksave");
            return;
        }

        if (GameManager.Me.GameState == GameState.Pizza)
        {
            Save("[Pizza] quicksave");
            return;
        }

        if (GameManager.Me.GameState == GameState.PizzaSandbox)
        {
            Save("[PizzaSandbox] quicksave");
            return;
        }

        // Shelter is matched by flag, not equality, and is not among Save's exempt states, so the
        // sandbox prefix rule still applies to '[Shelter] quicksave'.
        if (GameManager.Me.GameState.HasFlag(GameState.Shelter))
        {
            Save("[Shelter] quicksave");
            return;
        }

        Save("quicksave");
    }

    /// <summary>
    /// Collects packs from the pizza oven, the dough machine and every cutter in the kitchen
    /// container; any machine that is absent, or a missing container, is skipped.
    /// </summary>
    public List<ISavePack> HandlePizzaDataSave()
    {
        List<ISavePack> results = new();
        var pizzaOven = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaOven>();
        if (pizzaOven != null)
            results.Add(pizzaOven.SaveYourself());
        var dought = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDoughMachine>();
        if (dought != null)
            results.Add(dought.Save());

        var cuters = Game.KitchenServices?.ObjectContainer?.GetObjects<CutterMachine>(false) ?? new List<CutterMachine>();
        foreach (var cuter in cuters)
        {
            results.Add(cuter.Save());
        }
        return results;
    }

    /// <summary>
    /// Hashes the ASCII bytes of the indented JSON with HMAC-MD5 keyed by Constants.Me.saveSalt and
    /// stores the hash in cs.md5. It then serializes again so the returned JSON carries the hash.
    /// CheckMD5 redoes this with md5 cleared, so both must use the same settings and formatting.
    /// </summary>
    public string SaveInternal(CookingSave cs)
    {
        string json = JsonConvert.SerializeObject(cs, Formatting.Indented, settings);
        Encoding ascii = Encoding.ASCII;
        byte[] asciiBytes = ascii.GetBytes(json);
        System.Security.Cryptography.HMACMD5 hmac = new System.Security.Cryptography.HMACMD5(Constants.Me.saveSalt);
        cs.md5 = (hmac.ComputeHash(asciiBytes));
        return JsonConvert.SerializeObject(cs, Formatting.Indented, settings);
    }

    /// <summary>
    /// Loads the sheet first when none is cached, so the file is rewritten from its own contents;
    /// the sheet lives only in SavePath.
    /// </summary>
    public void SaveSheet()
    {
        string file = Game.Saves.SavePath + "/" + sheetFileName;
        if (Sheet == null) LoadSheet();
        string json = JsonConvert.SerializeObject(Sheet, Formatting.Indented, settings);
        File.WriteAllText(file, json);
    }

    /// <summary>
    /// Always replaces the cached Sheet. A missing file or any read or parse error gives an empty
    /// sheet, which the next SaveSheet writes over the old file.
    /// </summary>
    public SaveSheet LoadSheet()
    {
        string file = Game.Saves.SavePath + "/" + sheetFileName;
        if (File.Exists(file))
        {
            try
            {
                Sheet = JsonConvert.DeserializeObject<SaveSheet>(File.ReadAllText(file));
            }
            catch
            {
                Sheet = new SaveSheet();
            }
        }
        else
        {
            Sheet = new SaveSheet();
        }

        return Sheet;
    }

    /// <summary>
    /// Keeps paths whose text after the last dot matches the save extension; for example,
    /// 'a.b.cssave' passes while 'a.jpg' and 'a' do not.
    /// </summary>
    public string[] GetSaveFiles(string additionalPath = "")
    {
        string[] allSaves = GetAllSaves(additionalPath);
        if (allSaves.Length > 0)
        {
            return allSaves.Where(x =>
            {
                var extensionSplit = x.Split('.');
                if (extensionSplit.Length < 2) return false;
                if ("." + extensionSplit[extensionSplit.Length - 1] != SaveFileExtension) return false;
                return true;
            }).ToArray();
        }

        return new string[0];
    }

    /// <summary>
    /// Returns the full path, extension included, of the oldest save by creation time, or the
    /// newest when descending is true. Files of other types are skipped, and an empty string is
    /// returned when none is found.
    /// </summary>
    public string GetFirstSave(string additionalPath = "", bool descending = false)
    {
        var allSaves = GetAllSavesAsFileInfos(additionalPath);
        if (allSaves.Length > 0)
        {
            if (descending)
                allSaves = allSaves.OrderByDescending(p => p.CreationTime).ToArray();
            else
                allSaves = allSaves.OrderBy(p => p.CreationTime).ToArray();
            for (int i = 0; i < allSaves.Length; i++)
            {
                var extensionSplit = allSaves[i].Name.Split('.');
                if (extensionSplit.Length < 2) continue;
                if ("." + extensionSplit[extensionSplit.Length - 1] != SaveFileExtension) continue;
                return allSaves[i].FullName;
            }
        }

        return "";
    }

    /// <summary>
    /// filePath is without extension. The 2x2 texture is a placeholder that LoadImage resizes to
    /// the image, and the true argument makes its pixel data unreadable from script afterwards.
    /// Returns null if no picture exists.
    /// </summary>
    public Texture2D LoadSavesPic(string filePath)
    {
        string path = filePath + ".jpg";
        if (File.Exists(path))
        {
            Texture2D image = new Texture2D(2, 2);
            byte[] imageBytes = File.ReadAllBytes(path);
            image.LoadImage(imageBytes, true);

            return image;
        }

        return null;
    }

    /// <param name="savePath">Full path</param>
    public bool SaveFileExists(string savePath)
        => File.Exists(savePath + saveFileExtension);

    /// <summary>
    /// Checks the primary, secondary and application roots in that order and stops at the first
    /// hit; the first two count only when their access flag is set.
    /// </summary>
    public bool SaveExists(string fileName, string additionalPath = "")
    {
        string path = Game.Saves.PrimaryPath + Game.Saves.SaveFolder + additionalPath;
        bool result = false;

        if (Game.Saves.PrimaryAccess && Directory.Exists(path))
        {
            result |= File.Exists(path + "/" + fileName + saveFileExtension);
        }

        path = Game.Saves.SecondaryPath + Game.Saves.SaveFolder + additionalPath;

        if (!result && Game.Saves.SecondaryAccess && Directory.Exists(path))
        {
            result |= File.Exists(path + "/" + fileName + saveFileExtension);
        }

        path = Game.Saves.ApplicationPath + Game.Saves.SaveFolder + additionalPath;

        if (!result && Directory.Exists(path))
        {
            result |= File.Exists(path + "/" + fileName + saveFileExtension);
        }

        return result;
    }

    /// <param name="filepath">When fromResources is false this is supposed to be a FULL PATH</param>
    public CookingSave Load(string filepath, bool fromResources)
    {
        // Resource saves are read from a TextAsset's bytes; otherwise filepath is a full path
        // without extension, and null is returned when no such file exists.
        if (fromResources)
            return LoadZip(null, new MemoryStream(Resources.Load<TextAsset>(filepath).bytes));
        
        if (SaveFileExists(filepath))
            return LoadZip(filepath + saveFileExtension);
        
        return null;
    }

    public CookingSave Load(TextAsset textAsset)
    {
        return LoadZip(null, new MemoryStream(textAsset.bytes));
    }

    /// <summary>
    /// Reads from stream when given, else from fullPath. Every non-JSON entry must be named by an
    /// integer id. The whole id-to-bytes map is handed to each pack, which picks out its own
    /// entries after the JSON has been deserialized.
    /// </summary>
    public CookingSave LoadZip(string fullPath, Stream stream = null)
    {
        BeforeLoad?.Invoke();
        CookingSave cs = null;
        Dictionary<int, byte[]> pairs = new Dictionary<int, byte[]>();
        using(MemoryStream ms = new MemoryStream())
        using (StreamReader sr = new StreamReader(ms))
        {
            ZipFile zip = null;
            if (stream != null)
                zip = ZipFile.Read(stream);
            else
                zip = ZipFile.Read(fullPath);
            // Deserializing with settings runs the type names in the JSON through
            // SaveSerializationBinder.
            zip["JSON"].Extract(ms);
            ms.Position = 0;
            cs = JsonConvert.DeserializeObject<CookingSave>(sr.ReadToEnd(), settings);

            foreach (ZipEntry zipEntry in zip)
            {
                if (zipEntry.FileName != "JSON")
                {
                    using(MemoryStream memStream = new MemoryStream())
                    {
                        zipEntry.Extract(memStream);
                        memStream.Position = 0;
                        pairs.Add(int.Parse(zipEntry.FileName), memStream.ToArray());
                    }
                }
            }

            zip.Dispose();
        }

        foreach (ISavePack sp in cs.toSave)
        {
            sp.DeserializeBinary(pairs);
        }

        return cs;
    }

    /// <summary>
    /// Reads a plain-text JSON file as written by SaveObjects, not a zipped save; returns
    /// default(T) when the file is missing.
    /// </summary>
    public T Load<T>(string fileName)
    {
        if (SaveFileExists(Game.Saves.SavePath + "/" + fileName))
        {
            using (StreamReader sr = new StreamReader(Game.Saves.SavePath + "/" + fileName + saveFileExtension))
            {
                T save = JsonConvert.DeserializeObject<T>(sr.ReadToEnd(), settings);
                return save;
            }
        }
        return default(T);
    }

    /// <summary>
    /// Clears md5, reserializes and recomputes the HMAC exactly as SaveInternal did, then compares
    /// byte by byte over the 16-byte MD5 length. On a match md5 is restored and true is returned.
    /// </summary>
    public bool CheckMD5(CookingSave cs)
    {
        byte[] oldMd5 = (byte[])cs.md5.Clone();
        cs.md5 = null;

        string json = JsonConvert.SerializeObject(cs, Formatting.Indented, settings);
        Encoding ascii = Encoding.ASCII;
        byte[] asciiBytes = ascii.GetBytes(json);
        System.Security.Cryptography.HMACMD5 hmacMd5 = new System.Security.Cryptography.HMACMD5(Constants.Me.saveSalt);
        byte[] newMd5 = hmacMd5.ComputeHash(asciiBytes);

        for (int i = 0; i < newMd5.Length; i++)
        {
            if (newMd5[i] != oldMd5[i])
                return false;
        }
        cs.md5 = oldMd5;
        return true;
    }

    /// <summary>
    /// Sorting with the negated comparison orders by last write time, newest first, so the first
    /// file is the most recently written save. Returns its name and full path without extension,
    /// its write time and its screenshot, or null when there are no saves.
    /// </summary>
    public BasicSavegameData GetLastSave()
    {
        var allSaves = GetSaveFiles("");
        if (allSaves.Length == 0)
            return null;
        var files = allSaves.Select(e => new FileInfo(e)).ToList();
        files.Sort((a, b) => -a.LastWriteTime.CompareTo(b.LastWriteTime));
        var oldestFile = files.First();
        // Example: '/saves/Day 5.cssave' gives the name 'Day 5' and the path '/saves/Day 5'.
        int dotLastIndex = oldestFile.FullName.LastIndexOf('.');
        int allLastIndex = oldestFile.Name.LastIndexOf('.');
        return new BasicSavegameData(oldestFile.Name.Substring(0, allLastIndex),
            oldestFile.FullName.Substring(0, dotLastIndex), oldestFile.LastWriteTime,
            LoadSavesPic(oldestFile.FullName.Substring(0, dotLastIndex)));
    }

    /// <summary>
    /// Lists every file, of any type, in each root's save folder that exists; the primary and
    /// secondary roots need their access flags. Results from all roots are concatenated, so the
    /// same name can appear more than once.
    /// </summary>
    public FileInfo[] GetAllSavesAsFileInfos(string additionalPath = "")
    {
        List<FileInfo> lista = new List<FileInfo>();
        string path = Game.Saves.PrimaryPath + Game.Saves.SaveFolder + additionalPath;
        if (Game.Saves.PrimaryAccess && Directory.Exists(path))
        {
            DirectoryInfo dirInf = new DirectoryInfo(path);
            lista.AddRange(dirInf.GetFiles());
        }

        path = Game.Saves.SecondaryPath + Game.Saves.SaveFolder + additionalPath;

        if (Game.Saves.SecondaryAccess && Directory.Exists(path))
        {
            DirectoryInfo dirInf = new DirectoryInfo(path);
            lista.AddRange(dirInf.GetFiles());
        }

        path = Game.Saves.ApplicationPath + Game.Saves.SaveFolder + additionalPath;

        if (Directory.Exists(path))
        {
            DirectoryInfo dirInf = new DirectoryInfo(path);
            lista.AddRange(dirInf.GetFiles());
        }

        return lista.ToArray();
    }

    public string[] GetAllSaves(string additionalPath = "")
    {
        var x = GetAllSavesAsFileInfos(additionalPath);
        string[] files = new string[x.Length];
        for (int i = 0; i < x.Length; i++)
        {
            files[i] = x[i].FullName;
        }

        return files.ToArray();
    }

    /// <summary>
    /// Names without extension for every file in the save folders, not just saves, so screenshots
    /// and the sheet contribute names too.
    /// </summary>
    public List<string> GetSavesFileName()
    {
        List<string> list = new List<string>();
        foreach (var item in GetAllSaves(""))
        {
            list.Add(Path.GetFileNameWithoutExtension(item));
        }

        return list;
    }

    public void CreateDirectoryIfNotExist(string path)
    {
        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);
    }

    /// <summary>
    /// Lazily loads the sheet; any exception from the lookup, such as one for an unknown key,
    /// yields null.
    /// </summary>
    public SaveSheet.Thumbnail GetThumbnail(string key)
    {
        if(Sheet == null)
            LoadSheet();
        try
        {
            if(Sheet == null) return null;
            return Sheet[key];
        }
        catch
        {
            return null;
        }
    }
}

/// <summary>
/// Registered by Initialize. Priority -1000 packs its version stamp ahead of any saveable with a
/// higher priority, and it is packed into default saves too.
/// </summary>
public class VersionSaveSaveable : ISaveable
{
    public bool SaveInDefaultSave => true;
    public int SavePriority => -1000;

    public ISavePack SaveYourself()
    {
        return new VersionSave().SaveYourself();
    }
}

/// <summary>
/// Pack recording the game version at save time. It has no binary data and reports id int.MinValue
/// with false, so WriteZip adds no entry for it.
/// </summary>
public class VersionSave : ISavePack
{
    [SerializeField]
    public string version;

    public virtual void AfterLoad() => UnityEngine.Debug.Log("Save loaded. Saved on version: " + version);

    /// <summary>
    /// Returns a fresh pack stamped with the current version rather than this instance's field.
    /// </summary>
    public ISavePack SaveYourself()
    {
        return new VersionSave()
        {
            version = VersionCheck.Version
        };
    }

    public void BeforeSave()
    {
    }

    public bool BinaryData(out int id, out byte[] data)
    {
        id = int.MinValue;
        data = null;
        return false;
    }

    public void DeserializeBinary(Dictionary<int, byte[]> data)
    {
    }
}

/// <summary>
/// Lets the type names of a save file through only for the game's own types, the engine's value
/// types (vectors, rotations), plain values, and the collections and arrays of these.
/// </summary>
public class SaveSerializationBinder : Newtonsoft.Json.Serialization.DefaultSerializationBinder
{
    /// <summary>
    /// Resolves the name through the default binder, then throws JsonSerializationException for any
    /// type IsAllowed rejects, which aborts the whole deserialization.
    /// </summary>
    public override Type BindToType(string assemblyName, string typeName)
    {
        Type type = base.BindToType(assemblyName, typeName);
        if (!IsAllowed(type))
            throw new JsonSerializationException($"Type '{typeName}, {assemblyName}' is not allowed in a save.");
        return type;
    }

    private static bool IsAllowed(Type type)
    {
        // Arrays are judged by their element type, e.g. Vector3[] by Vector3.
        if (type.IsArray)
            return IsAllowed(type.GetElementType());
        if (type.IsGenericType)
        {
            Type definition = type.GetGenericTypeDefinition();
            // Generic definitions must come from this assembly or System.Collections.Generic, and
            // every type argument is checked recursively. Dictionary<string, List<int>> passes,
            // while a generic from another namespace fails whatever its arguments.
            if (definition.Assembly != typeof(SaveLoadManager).Assembly && definition.Namespace != "System.Collections.Generic")
                return false;
            return type.GetGenericArguments().All(IsAllowed);
        }
        // && binds tighter than ||, so types from the engine's Vector3 assembly pass only when
        // they are value types; primitives, enums, string, decimal and Type pass from any
        // assembly.
        return type.Assembly == typeof(SaveLoadManager).Assembly || type.Assembly == typeof(Vector3).Assembly && type.IsValueType
            || type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(Type);
    }
}
