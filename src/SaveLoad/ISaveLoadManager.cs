/*
 * Declares the save and load service the game talks to: objects register as saveables, saving can
 * be switched off and on, and saves are written, listed, copied, removed and read back along with
 * screenshots and a save sheet of thumbnails. It is set up through the shared initialization
 * interface and exposes its JSON serializer settings, so every caller can use the same settings.
 * Two events let listeners react before a load and after a save.
 */
using System;
using System.Collections.Generic;
using CS.GUI;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

namespace SaveLoad {

    public interface ISaveLoadManager : Initialization.IInitializable {

        string SaveFileExtension { get; }
        string ScreenshotExtension { get; }
        JsonSerializerSettings Settings { get; }

        event Action BeforeLoad;
        event Action Saved;

        void RegisterToSave(ISaveable toSave);
        void RegisterToSaveAsUnique(ISaveable toSave);
        void UnregisterFromSave(ISaveable saveable);
        
        bool SavingDisabled { get; }
        void DisableSaving();
        void EnableSaving();

        List<int> GlobalIds { get; }
        int GetGlobalId();
        
        /// <summary>
        /// Loading has three forms: by file path with a flag for the resources folder, from a Unity
        /// TextAsset, and generic by file name.
        /// </summary>
        CookingSave Load(string filepath, bool fromResources);
        CookingSave Load(TextAsset textAsset);
        T Load<T>(string fileName);
        Texture2D LoadSavesPic(string filePath);
        SaveSheet LoadSheet();
        SaveSheet.Thumbnail GetThumbnail(string key);
        string GetFirstSave(string additionalPath = "", bool descending = false);
        GUISaveLoad.BasicSavegameData GetLastSave();
        void CreateDirectoryIfNotExist(string path);
        string[] GetSaveFiles(string additionalPath = "");
        void QuickSave();
        bool RemoveSaveFile(string path);
        void Save(string fileName, string additionalPath = "");
        bool SaveFileExists(string savePath);
        bool SaveExists(string fileName, string additionalPath = "");
        void SaveObjects(string fileName, string content);
        void SaveSheet();
        string CopySave(string fromPath, string copyName);
    }
}
