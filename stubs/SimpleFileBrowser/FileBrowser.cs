// Stand-in for the SimpleFileBrowser dialog: it holds the one open load or save dialog, which the Player answers with a path
// (and the database toggle and category that the app's own dialog adds) or cancels.
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        public enum PickMode { Files = 0, Folders = 1, FilesAndFolders = 2 }
        public delegate void OnSuccess(string[] paths);
        public delegate void OnCancel();

        public class Filter
        {
            public readonly string name;
            public readonly string[] extensions;
            public Filter(string name, params string[] extensions) { this.name = name; this.extensions = extensions; }
        }

        public static bool DisplaySaveDatabaseToggle { get; set; }
        public static bool SaveDatabase { get; set; }
        static GameObject dropdownObject;
        public static Dropdown CategoryDropdown => (dropdownObject ??= new GameObject("CategoryDropdown", typeof(Dropdown))).GetComponent<Dropdown>();

        // Stand-in only: what the open dialog is.
        public static Filter[] Filters { get; private set; } = new Filter[0];
        public static bool IsOpen { get; private set; }
        public static bool IsSaveDialog { get; private set; }
        static OnSuccess success;
        static OnCancel cancel;

        internal static void Close() => IsOpen = false;

        public static void SetFilters(bool showAllFilesFilter, params Filter[] filters) => Filters = filters;

        public static bool ShowLoadDialog(OnSuccess onSuccess, OnCancel onCancel, PickMode pickMode = PickMode.Files, bool allowMultiSelection = false,
            string initialPath = null, string initialFilename = null, string title = "Load", string loadButtonText = "Select")
            => Open(onSuccess, onCancel, false, title);

        public static bool ShowSaveDialog(OnSuccess onSuccess, OnCancel onCancel, PickMode pickMode = PickMode.Files, bool allowMultiSelection = false,
            string initialPath = null, string initialFilename = null, string title = "Save", string saveButtonText = "Save")
            => Open(onSuccess, onCancel, true, title);

        static bool Open(OnSuccess onSuccess, OnCancel onCancel, bool save, string title)
        {
            if (IsOpen) return false;
            (success, cancel, IsSaveDialog, IsOpen) = (onSuccess, onCancel, save, true);
            Debug.Log($"FileBrowser: {(save ? "save" : "load")} dialog \"{title}\" ({string.Join("; ", System.Array.ConvertAll(Filters, f => string.Join(",", f.extensions)))})"
                + (save && DisplaySaveDatabaseToggle ? " with the database toggle" : ""));
            return true;
        }

        /// <summary>Stand-in only: picks a path; a save dialog also takes the database toggle and the category.</summary>
        public static void Answer(string path, bool saveDatabase = false, int category = 0)
        {
            if (!IsOpen) return;
            IsOpen = false;
            if (IsSaveDialog && DisplaySaveDatabaseToggle) SaveDatabase = saveDatabase;
            CategoryDropdown.value = category;
            success?.Invoke(new[] { Path.GetFullPath(path) });
        }

        /// <summary>Stand-in only: closes the dialog with its cancel button.</summary>
        public static void Cancel()
        {
            if (!IsOpen) return;
            IsOpen = false;
            cancel?.Invoke();
        }
    }

    public static class FileBrowserHelpers
    {
        public static string GetFilename(string path) => Path.GetFileName(path);
    }
}
