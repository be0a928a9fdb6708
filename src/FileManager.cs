/*
 * Static wrappers around SimpleFileBrowser's dialogs. Each sets the extension filter and the
 * save-database toggle, then shows a single-file dialog. Load passes the one chosen path to its
 * callback; Save packs the path, name, database flag and category into FileSaveData. All the
 * settings are static FileBrowser state, so every call overwrites what the previous dialog left.
 */
using SimpleFileBrowser;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class FileManager : MonoBehaviour
{
    public static void Load(string title, string[] allowedExtensions, string defaultPath, Action<string> loadCallback, Action cancelCallback = null)
    {
        // The filter is named by joining the extensions, e.g. {"fbx","obj"} becomes "fbx,obj". The
        // first argument false leaves out an all-files filter.
        FileBrowser.SetFilters(false, new FileBrowser.Filter(string.Join(",", allowedExtensions), allowedExtensions));
        // Both flags are reset here so that settings left by an earlier Save do not show in a load
        // dialog.
        FileBrowser.DisplaySaveDatabaseToggle = false;
        FileBrowser.SaveDatabase = false;

        FileBrowser.ShowLoadDialog(onSuccess: paths =>
        {
            // allowMultiSelection is false, so the first path is the only one.
            var filePath = paths[0];
            loadCallback.Invoke(filePath);
        },
        onCancel: () =>
        {
            cancelCallback?.Invoke();
        },
        pickMode: FileBrowser.PickMode.Files,
        allowMultiSelection: false,
        initialPath: defaultPath,
        loadButtonText: "불러오기",
        title: title
        );
    }

    /// <summary>
    /// Shows a save dialog and passes saveCallback the chosen path, the name without extension, the
    /// database flag and the dropdown's category index.
    /// </summary>
    public static void Save(string title, string extension, string defaultPath, bool showSaveDatabaseToggle, Action<FileSaveData> saveCallback, Action cancelCallback = null)
    {
        FileBrowser.SetFilters(false, new FileBrowser.Filter(extension, extension));
        FileBrowser.DisplaySaveDatabaseToggle = showSaveDatabaseToggle;
        // When the toggle is hidden, SaveDatabase keeps whatever value it already had, and that
        // value is the one read into saveDatabase.
        if (showSaveDatabaseToggle) FileBrowser.SaveDatabase = true;
        FileBrowser.ShowSaveDialog(onSuccess: paths =>
        {
            var filePath = paths[0];
            // For example, ".../house.fbx" gives "house".
            var fileName = Path.GetFileNameWithoutExtension(filePath);
            var data = new FileSaveData
            {
                filePath = filePath,
                fileName = fileName,
                saveDatabase = FileBrowser.SaveDatabase,
                category = FileBrowser.CategoryDropdown.value
            };

            saveCallback.Invoke(data);
        },
        onCancel: () =>
        {
            cancelCallback?.Invoke();
        },
        pickMode: FileBrowser.PickMode.Files,
        allowMultiSelection: false,
        initialPath: defaultPath,
        initialFilename: null,
        saveButtonText: "저장",
        title: title
        );
    }

    /// <summary>
    /// A plain container filled once per successful save and handed to the callback.
    /// </summary>
    public class FileSaveData
    {
        public string filePath;
        public string fileName;
        public bool saveDatabase;
        public int category;
    }
}
