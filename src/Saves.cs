/*
 * Chooses the base directory for save files by probing two user folders for write access, falling
 * back to the application data path. Each probe creates the folder if needed, then writes and
 * deletes a test file.
 */
using UnityEngine;
using System.IO;
using System;

public class Saves
{
    public string SavePath => BaseGameDataDirectory + SaveFolder;
    /// <summary>
    /// Re-runs the probe on every read, so each access touches the disk and follows current
    /// permissions. The primary folder wins over the secondary, and the application path is used
    /// when neither works.
    /// </summary>
    public string BaseGameDataDirectory
    {
        get
        {
            SetupBasedPathByAccessControl();

            if (PrimaryAccess)
            {
                return PrimaryPath;
            }

            if (SecondaryAccess)
            {
                return SecondaryPath;
            }


            return ApplicationPath;
        }
    }

    public string ApplicationPath
    {
        get;
        private set;
    }

    public string PrimaryPath
    {
        get;
        private set;
    }

    public string SecondaryPath
    {
        get;
        private set;
    }

    public string SaveFolder => "/Saves";

    public string TestSave => "test.txt";

    public bool PrimaryAccess
    {
        get;
        private set;
    }

    public bool SecondaryAccess
    {
        get;
        private set;
    }



    public Saves()
    {
        ApplicationPath = UnityEngine.Application.dataPath;

        SetupBasedPathByAccessControl();
    }

    private void SetupBasedPathByAccessControl()
    {
        // Flags are cleared first so a folder that has become unwritable stops being chosen. The
        // paths are overwritten only on success.
        PrimaryAccess = false;
        SecondaryAccess = false;

        string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        string basePath = path + "/Example-Studio/CookingSim";
        TryGetSaveFolderAccess(basePath, () =>
        {
            PrimaryAccess = true;
            PrimaryPath = basePath;
        });


        string path2 = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
        // The second folder is derived by replacing every occurrence of Local with LocalLow in the
        // local application data path.
        string basePath2 = path2.Replace("Local", "LocalLow") + "/Example Studio/CookingSimulator";
        TryGetSaveFolderAccess(
            basePath2, () =>
            {
                SecondaryAccess = true;
                SecondaryPath = basePath2;
            });
    }

    /// <summary>
    /// Runs the callback only when the folder exists or could be created and the write test passes.
    /// A creation failure goes to the console, not the Unity log.
    /// </summary>
    private void TryGetSaveFolderAccess(string folderPath, Action performOnSuccess)
    {
        var createFolder = true;

        try
        {
            CreateDirectoryIfNotExist(folderPath);
        }
        catch (Exception e)
        {

            Console.WriteLine(e);
            createFolder = false;
        }

        if (createFolder)
        {
            if (HasAccessToDirectory(folderPath))
            {
                performOnSuccess?.Invoke();
            }
        }
    }

    /// <summary>
    /// Creating and closing the test file shows write access, and deleting it afterwards must also
    /// succeed for the folder to count as usable.
    /// </summary>
    private bool HasAccessToDirectory(string path)
    {
        var pathWithFile = path + "/" + TestSave;

        try
        {
            var file = File.Create(pathWithFile);

            file.Close();
        }
        catch (Exception e)
        {
            Debug.LogError("No access to save folder: " + path);
            Debug.LogError(e);

            return false;
        }

        try
        {
            if (File.Exists(pathWithFile))
            {
                File.Delete(pathWithFile);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);

            return false;
        }

        return true;
    }

    private void CreateDirectoryIfNotExist(string path)
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
    }
}
