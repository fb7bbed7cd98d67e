/*
 * Keeps the list of saved keybinding sets and the game folder path in an XML file under the user's
 * application data folder, and works out which set matches the game's input.ini. Saved sets are
 * copies of input.ini stored there under GUID file names; selecting one copies it over the game's
 * file. A set counts as current when both files have the same last write time. The static
 * constructor loads the configuration and then watches input.ini, so outside edits re-run
 * UpdateActiveSet, which raises ActiveSetChanged when the chosen instance changes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Linq;
using System;

namespace Keybinder.Models
{
    /// <summary>
    /// Represents the static logic behind loading and saving sets.
    /// </summary>
    public static class Storage
    {
        public static ReadOnlyObservableCollection<KeybindingSet> AvailableSets
        {
            get
            {
                // Each get wraps the same backing collection in a new read-only view, so later
                // additions and removals still show through to bound views.
                return new ReadOnlyObservableCollection<KeybindingSet>(availableSets);
            }
        }

        /// <summary>
        /// Gets the currently active keybinding set
        /// </summary>
        public static KeybindingSet ActiveSet { get; private set; }

        /// <summary>
        /// Occurs when the ActiveSet becomes outdated, e.g., when the ActiveSet's path has changed.
        /// </summary>
        public static event EventHandler ActiveSetChanged;
        static void OnActiveSetChanged()
        {
            if (ActiveSetChanged == null)
            { return; }

            // Raised with a null sender, as the class is static.
            ActiveSetChanged(null, new EventArgs());
        }

        private static Dictionary<KeybindingSet, string> paths = new Dictionary<KeybindingSet, string>();
        private static ObservableCollection<KeybindingSet> availableSets = new ObservableCollection<KeybindingSet>();

        /// <summary>
        /// Stays null until a valid game path is known; SetActiveSet turns its events off around
        /// its own copy.
        /// </summary>
        private static FileSystemWatcher fileSystemWatcher;

        /// <summary>
        /// Creates an app data folder for storing configurations.
        /// </summary>
        static Storage()
        {
            // Runs once, before Storage is first used.
            if (!Directory.Exists(ConfigurationPath))
            { Directory.CreateDirectory(ConfigurationPath); }

            // The watcher is set up after loading, because only then is the game path known.
            LoadConfiguration();
            SetupFileWatcher();
        }

        static void SetupFileWatcher()
        {
            if (!IsLoLPathValid)
            { return; }

            // Watches only input.ini in the game's CFG folder. Changed arrives on a thread-pool
            // thread, so UpdateActiveSet and any ActiveSetChanged handlers run off the UI thread
            // on this path.
            fileSystemWatcher = new FileSystemWatcher(ActiveSetPath, "input.ini");
            fileSystemWatcher.EnableRaisingEvents = true;
            fileSystemWatcher.Changed += ActiveSetFileChanged;
        }

        static void ActiveSetFileChanged(object sender, FileSystemEventArgs e)
        {
            UpdateActiveSet();
        }

        private static string ConfigurationPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LoL Keybinder"); }
        }

        private static string ConfigurationFile
        {
            get { return Path.Combine(ConfigurationPath, "config.xml"); }
        }

        private static string lolPath;
        public static string LoLPath
        {
            get
            { return lolPath; }
            set
            {
                // Setting the path saves the configuration at once, then rebuilds the watcher for
                // the new folder and re-checks which set is current.
                lolPath = value;
                SaveConfiguration();

                // The watcher created for an earlier path is disposed before the new one is set up.
                if (fileSystemWatcher != null)
                { fileSystemWatcher.Dispose(); }
                SetupFileWatcher();
                UpdateActiveSet();
            }
        }

        public static bool IsLoLPathValid
        {
            // Valid means the path is non-empty and the CFG folder under it exists; several
            // operations return early or report no match when it is false.
            get { return !string.IsNullOrEmpty(LoLPath) && Directory.Exists(ActiveSetPath); }
        }

        private static string ActiveSetPath
        {
            get
            {
                // Fixed folder inside the game install that holds input.ini.
                return Path.Combine(LoLPath, "RADS\\solutions\\lol_game_client_sln\\releases\\0.0.0.110\\deploy\\DATA\\CFG");
            }
        }

        private static string ActiveSetFile
        {
            get
            {
                return Path.Combine(ActiveSetPath, "input.ini");
            }
        }

        /// <summary>
        /// Loads the main configuration file and updates the observable sets
        /// </summary>
        static void LoadConfiguration()
        {
            if (!File.Exists(ConfigurationFile))
            { return; }

            var doc = XDocument.Load(ConfigurationFile);

            // Attempt to load the League of Legends Path
            var lolPathElement = doc.Root.Element("path");
            if (lolPathElement != null)
            { lolPath = lolPathElement.Value; }

            // Load the saved sets whose files still exist
            foreach (var setElement in doc.Root.Elements("set"))
            {
                // Each set element needs title, description and filename children; if one is
                // missing, Element returns null and reading Value throws.
                var title = setElement.Element("title").Value;
                var description = setElement.Element("description").Value;
                var filename = setElement.Element("filename").Value;

                // Entries whose stored copy is gone are left out of the list, and the next
                // SaveConfiguration writes the list without them.
                if (File.Exists(Path.Combine(ConfigurationPath, filename)))
                {
                    availableSets.Add(new KeybindingSet
                    {
                        Title = title,
                        Description = description,
                        FileName = filename
                    });
                }
            }

            UpdateActiveSet();
        }

        /// <summary>
        /// Checks all available sets to determine which one is currently active.
        /// </summary>
        static void UpdateActiveSet()
        {
            KeybindingSet newActiveSet = null;

            // Every saved set whose file has the same last write time as input.ini gets IsActive
            // true; if several match, the last one in the list becomes newActiveSet.
            foreach (var setInstance in AvailableSets)
            {
                if (IsCurrent(setInstance))
                {
                    newActiveSet = setInstance;
                    setInstance.IsActive = true;
                }
                else
                { setInstance.IsActive = false; }
            }

            if (IsLoLPathValid)
            {
                // When no saved set matches, a new Unsaved set with no file name stands for the
                // game's file. Each call creates a fresh instance, so the reference check below
                // raises ActiveSetChanged every time. With an invalid path, ActiveSet becomes
                // null.
                newActiveSet = newActiveSet ?? new KeybindingSet
                {
                    Title = "Unsaved",
                    Description = "This file is currently used, but not equal to any saved sets.\nSave it before selecting another set, or all changes herein will be lost!",
                    IsActive = true
                };
            }

            if (ActiveSet != newActiveSet)
            {
                ActiveSet = newActiveSet;
                OnActiveSetChanged();
            }
        }

        /// <summary>
        /// Saves the current configuration file
        /// </summary>
        static void SaveConfiguration()
        {
            // The file is rebuilt from the path and the current set list, so any set not in
            // availableSets is not written.
            XDocument doc = new XDocument(new XElement("config"));
            doc.Root.Add(new XElement("path", LoLPath));

            foreach (var set in AvailableSets)
            {
                var setElement = new XElement("set",
                    new XElement("title", set.Title),
                    new XElement("description", set.Description),
                    new XElement("filename", set.FileName));

                doc.Root.Add(setElement);
            }

            doc.Save(ConfigurationFile);
        }

        public static void SetActiveSet(KeybindingSet set)
        {
            if (!IsLoLPathValid)
            { return; }

            if (set == ActiveSet)
            { return; }

            // Events are off while the set is copied over input.ini, so this write does not
            // trigger UpdateActiveSet; finally turns them back on even if the copy throws.
            fileSystemWatcher.EnableRaisingEvents = false;

            var setPath = Path.Combine(ConfigurationPath, set.FileName);
            const bool overwriteExistingFile = true;
            try
            { File.Copy(setPath, ActiveSetFile, overwriteExistingFile); }
            finally
            { fileSystemWatcher.EnableRaisingEvents = true; }

            // The flags are updated directly here. On Windows, File.Copy keeps the source's last
            // write time, so IsCurrent matches this set afterwards.
            ActiveSet.IsActive = false;
            set.IsActive = true;
            ActiveSet = set;
            OnActiveSetChanged();
        }
        
        /// <summary>
        /// Makes a duplicate of the active keybinding file so that the re-selection of 'Unsaved' will retain its original content.
        /// Only intended to be called when saving a new configuration.
        /// </summary>
        public static void SaveActiveSet()
        {
            if (!IsLoLPathValid)
            { return; }

            // A GUID name keeps each stored copy distinct; the copy keeps input.ini's last write
            // time, so IsCurrent matches the new set straight away.
            string filename = Guid.NewGuid().ToString() + ".ini";
            string fullPath = Path.Combine(ConfigurationPath, filename);
            File.Copy(ActiveSetFile, fullPath);
            // Giving the Unsaved set a file name turns it into a saved set, so GetContent and
            // SetContent then use the stored copy instead of input.ini.
            ActiveSet.FileName = filename;

            if (!availableSets.Contains(ActiveSet))
            { availableSets.Add(ActiveSet); }

            SaveConfiguration();
            OnActiveSetChanged();
        }

        public static void RemoveSet(KeybindingSet set)
        {
            // The set leaves the list and its stored copy is deleted. UpdateActiveSet then
            // re-checks the remaining sets, so a removed active set gives way to another match or
            // to a new Unsaved set.
            availableSets.Remove(set);

            var setPath = Path.Combine(ConfigurationPath, set.FileName);
            File.Delete(setPath);
            UpdateActiveSet();
        }

        public static bool IsCurrent(KeybindingSet set)
        {
            if (!IsLoLPathValid)
            { return false; }

            if (!File.Exists(ActiveSetFile))
            { return false; }

            var setPath = Path.Combine(ConfigurationPath, set.FileName);
            var sharedFileInfo = new FileInfo(ActiveSetFile);
            var setFileInfo = new FileInfo(setPath);

            // Example: if both files were last written at the same instant, this returns true; any
            // later write to either file, even one that leaves the content unchanged, makes it
            // false.
            return sharedFileInfo.LastWriteTime == setFileInfo.LastWriteTime;
        }

        public static string GetContent(KeybindingSet keybindingSet)
        {
            // An empty file name marks the Unsaved set, whose content is read straight from the
            // game's input.ini, or is an empty string when the path is not valid.
            if (string.IsNullOrEmpty(keybindingSet.FileName))
            {
                if (!IsLoLPathValid)
                { return string.Empty; }

                return File.ReadAllText(ActiveSetFile);
            }

            return File.ReadAllText(Path.Combine(ConfigurationPath, keybindingSet.FileName));
        }

        public static void SetContent(KeybindingSet keybindingSet, string content)
        {
            if (string.IsNullOrEmpty(keybindingSet.FileName))
            {
                if (!IsLoLPathValid)
                { return; }

                // This write changes input.ini's last write time, so the watcher runs
                // UpdateActiveSet and saved sets stop matching it.
                File.WriteAllText(ActiveSetFile, content);
                return;
            }

            // Writing a stored copy changes its last write time, so IsCurrent no longer pairs it
            // with input.ini.
            File.WriteAllText(Path.Combine(ConfigurationPath, keybindingSet.FileName), content);
        }

        public static void SaveSet(KeybindingSet set)
        {
            // A set without a file name is first copied from input.ini; a named set only needs its
            // title and description written to the configuration.
            if (string.IsNullOrEmpty(set.FileName))
            { SaveActiveSet(); }
            else
            { SaveConfiguration(); }
        }
    }
}
