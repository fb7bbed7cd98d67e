/*
 * Tests the static Storage class against a throwaway folder tree. StorageFixture builds a
 * temporary config folder and game folders, writes config.xml, and captures what Storage loads on
 * its first touch. StorageTests then drive Storage through choosing a game folder and saving,
 * activating, removing and editing sets. Because Storage is shared static state, most tests start
 * by pointing LoLPath at a fresh game from NewGame, so the active set is that game's unsaved input
 * file. Changes that the file watcher sees go through AfterWatcher, which waits for
 * ActiveSetChanged to settle before the test goes on.
 */
namespace Keybinder.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Xml.Linq;

    using Keybinder.Models;
    using Xunit;

    /// <summary>
    /// Starts Storage once, as the program does, on a config.xml written before Storage is first
    /// touched, and keeps what it loaded. Every game folder gets its own input.ini time stamp,
    /// since Storage tells sets apart by time stamp alone.
    /// </summary>
    public sealed class StorageFixture : IDisposable
    {
        /// <summary>
        /// Counts the games made so far; it names each folder gameN and sets its time stamp, so no
        /// two games share either.
        /// </summary>
        private int games;

        public StorageFixture()
        {
            this.Root = Directory.CreateTempSubdirectory("keybinder").FullName;
            // Points the user config location at the temporary root before Storage is first
            // touched, so its start-up load reads this tree.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(this.Root, "appdata"));
            this.ConfigFolder = Path.Combine(this.Root, "appdata", "LoL Keybinder");
            Directory.CreateDirectory(this.ConfigFolder);

            this.StartGame = this.NewGame("live");
            File.WriteAllText(Path.Combine(this.ConfigFolder, "kept.ini"), "kept");
            // Kept points at kept.ini, written above; Gone points at gone.ini, which is never
            // written, and the first test expects that entry to be left out of AvailableSets.
            new XDocument(new XElement(
                "config",
                new XElement("path", this.StartGame),
                Set("Kept", "kept.ini"),
                Set("Gone", "gone.ini"))).Save(Path.Combine(this.ConfigFolder, "config.xml"));

            // Storage is first touched here; the loaded values are copied at once, since later
            // tests change LoLPath and the set list.
            this.LoadedPath = Storage.LoLPath;
            this.LoadedTitles = Storage.AvailableSets.Select(s => s.Title).ToArray();
            this.LoadedActiveTitle = Storage.ActiveSet.Title;
            // Activates the first loaded set, Kept, so the start game's input file should then
            // hold kept.ini's text, read back on the next line.
            Storage.SetActiveSet(Storage.AvailableSets[0]);
            this.LiveAfterActivation = File.ReadAllText(InputFile(this.StartGame));
        }

        public string Root { get; }

        public string ConfigFolder { get; }

        public string StartGame { get; }

        public string LoadedPath { get; }

        public string[] LoadedTitles { get; }

        public string LoadedActiveTitle { get; }

        public string LiveAfterActivation { get; }

        public static string InputFile(string game)
        {
            // Builds the input.ini path inside a game folder; tests use it both to seed games and
            // to read what Storage wrote into them.
            return Path.Combine(game, "RADS\\solutions\\lol_game_client_sln\\releases\\0.0.0.110\\deploy\\DATA\\CFG", "input.ini");
        }

        public string NewGame(string input)
        {
            // Pre-increment, so the first call makes game1.
            var game = Path.Combine(this.Root, "game" + ++this.games);
            var file = InputFile(game);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, input);
            // Each game gets the base time plus its own count in hours; the third game, for
            // example, is three hours past the base, so its stamp differs from every other game's.
            File.SetLastWriteTimeUtc(file, new DateTime(2020, 1, 1).AddHours(this.games));
            return game;
        }

        public void Dispose()
        {
            // Recursive delete removes the game folders and the config folder with its copies.
            Directory.Delete(this.Root, true);
        }

        private static XElement Set(string title, string fileName)
        {
            return new XElement(
                "set",
                new XElement("title", title),
                new XElement("description", title + " set"),
                new XElement("filename", fileName));
        }
    }

    /// <summary>
    /// One StorageFixture is shared by every test in this class, so the start-up load happens once
    /// and all tests work on the same static Storage.
    /// </summary>
    public class StorageTests : IClassFixture<StorageFixture>
    {
        private readonly StorageFixture fixture;

        public StorageTests(StorageFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void StartLoadsPathAndSetsWithCopiesAndCanActivateAtOnce()
        {
            Assert.Equal(this.fixture.StartGame, this.fixture.LoadedPath);
            // Gone is expected to be missing, since its gone.ini was never written.
            Assert.Equal(new[] { "Kept" }, this.fixture.LoadedTitles);
            Assert.Equal("Unsaved", this.fixture.LoadedActiveTitle);
            Assert.Equal("kept", this.fixture.LiveAfterActivation);
        }

        [Fact]
        public void ChoosingGameFolderSavesPathAndShowsLiveFileAsUnsaved()
        {
            var game = this.fixture.NewGame("live");

            Storage.LoLPath = game;

            Assert.Equal(game, this.ReadConfig().Root.Element("path").Value);
            Assert.Equal("Unsaved", Storage.ActiveSet.Title);
            Assert.False(Storage.ActiveSet.IsSaved);
            Assert.Equal("live", Storage.ActiveSet.Content);

            // Clearing the path is expected to make it invalid and leave no active set at all.
            Storage.LoLPath = string.Empty;

            Assert.False(Storage.IsLoLPathValid);
            Assert.Null(Storage.ActiveSet);
        }

        [Fact]
        public void SavingUnsavedSetCopiesInputAndRecordsIt()
        {
            var set = this.SaveNewSet("a");

            Assert.Equal("a", File.ReadAllText(Path.Combine(this.fixture.ConfigFolder, set.FileName)));
            Assert.Contains(set, Storage.AvailableSets);
            var entry = this.ConfigEntry(set);
            Assert.Equal("Unsaved", entry.Element("title").Value);
            Assert.Equal(set.Description, entry.Element("description").Value);
        }

        [Fact]
        public void SavingEditedSetRecordsTitleWithoutNewCopy()
        {
            var set = this.SaveNewSet("a");
            // Counts the .ini copies before the edit, so the test can show that saving a set that
            // already has a file makes no new copy.
            var copies = Directory.GetFiles(this.fixture.ConfigFolder, "*.ini").Length;

            set.Title = "Edited";
            Storage.SaveSet(set);

            Assert.Equal("Edited", this.ConfigEntry(set).Element("title").Value);
            Assert.Equal(copies, Directory.GetFiles(this.fixture.ConfigFolder, "*.ini").Length);
        }

        [Fact]
        public void ActivatingSetCopiesItIntoGameAndMarksIt()
        {
            var first = this.SaveNewSet("a");
            var second = this.SaveNewSet("b");

            // The current game holds the second set's text, so activating the first should
            // overwrite that game's input with "a".
            Storage.SetActiveSet(first);

            Assert.Equal("a", File.ReadAllText(StorageFixture.InputFile(Storage.LoLPath)));
            Assert.True(first.IsActive);
            Assert.Same(first, Storage.ActiveSet);
            Assert.False(second.IsActive);
        }

        [Fact]
        public void RemovingActiveSetDeletesCopyAndFallsBackToUnsaved()
        {
            var set = this.SaveNewSet("a");
            var copy = Path.Combine(this.fixture.ConfigFolder, set.FileName);

            // The set is still active from SaveNewSet, so removing it should bring back an unsaved
            // set for the live file.
            Storage.RemoveSet(set);

            Assert.False(File.Exists(copy));
            Assert.DoesNotContain(set, Storage.AvailableSets);
            Assert.Equal("Unsaved", Storage.ActiveSet.Title);
            Assert.False(Storage.ActiveSet.IsSaved);
        }

        [Fact]
        public void ContentIsWrittenToTheFileItIsReadFrom()
        {
            var saved = this.SaveNewSet("a");
            saved.Content = "saved edit";
            Assert.Equal("saved edit", File.ReadAllText(Path.Combine(this.fixture.ConfigFolder, saved.FileName)));
            Assert.Equal("saved edit", saved.Content);

            Storage.LoLPath = this.fixture.NewGame("live");
            var unsaved = Storage.ActiveSet;
            // Writing an unsaved set's content changes the game's input file, which the watcher
            // sees, so the write runs inside AfterWatcher to keep its events out of later tests.
            AfterWatcher(() => unsaved.Content = "live edit");
            Assert.Equal("live edit", File.ReadAllText(StorageFixture.InputFile(Storage.LoLPath)));
            Assert.Equal("live edit", unsaved.Content);

            // Without a game folder there is no live file to write.
            Storage.LoLPath = string.Empty;
            new KeybindingSet().Content = "lost";
        }

        [Fact]
        public void ChangeToInputIsNoticedAndEndsTheMatch()
        {
            var set = this.SaveNewSet("a");
            Assert.True(set.IsActive);

            // A hand edit of the live file is expected to end the match with the saved set and
            // show the file as Unsaved again.
            AfterWatcher(() => File.WriteAllText(StorageFixture.InputFile(Storage.LoLPath), "by hand"));

            Assert.False(set.IsActive);
            Assert.Equal("Unsaved", Storage.ActiveSet.Title);
        }

        /// <summary>
        /// Makes a change that the file watcher sees, and waits until it has raised
        /// ActiveSetChanged and then stays quiet, so that no late pass reaches the next test.
        /// </summary>
        private static void AfterWatcher(Action change)
        {
            // Starts at zero; each raised ActiveSetChanged adds one, so each successful Wait
            // stands for one event.
            var raised = new SemaphoreSlim(0);
            EventHandler handler = (o, e) => raised.Release();
            Storage.ActiveSetChanged += handler;
            try
            {
                change();
                // Allows up to five seconds for the first event.
                Assert.True(raised.Wait(5000), "ActiveSetChanged was not raised");
                // Then drains further events until 300 ms pass with none; three quick events, for
                // example, end the loop about 300 ms after the third.
                while (raised.Wait(300))
                {
                }
            }
            finally
            {
                // Unsubscribes in finally, so a failed assert does not leave the handler on the
                // static event.
                Storage.ActiveSetChanged -= handler;
            }
        }

        private KeybindingSet SaveNewSet(string input)
        {
            // A new game makes the active set that game's unsaved input file holding the given
            // text; saving it copies that text into the config folder.
            Storage.LoLPath = this.fixture.NewGame(input);
            var set = Storage.ActiveSet;
            Storage.SaveSet(set);
            return set;
        }

        private XDocument ReadConfig()
        {
            return XDocument.Load(Path.Combine(this.fixture.ConfigFolder, "config.xml"));
        }

        private XElement ConfigEntry(KeybindingSet set)
        {
            // Single throws unless exactly one entry names the set's file, so a missing or
            // duplicate record fails the test.
            return this.ReadConfig().Root.Elements("set").Single(e => e.Element("filename").Value == set.FileName);
        }
    }
}
