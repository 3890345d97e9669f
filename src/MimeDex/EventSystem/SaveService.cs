using System;
using System.Threading.Tasks;
using MimeDex.SaveStorage;

namespace MimeDex.EventSystem
{
    /// <summary>Saves, loads and deletes games by file name through the storage strategy in use (XML files by default).</summary>
    public static class SaveService
    {
        public static readonly ISaveManager FileStrategy = new FileSaveManager();

        static ISaveManager strategy = FileStrategy;

        public static ISaveManager Default => FileStrategy;

        /// <summary>The slot file the game saves to; null when no slot is chosen (the title screen).</summary>
        public static string CurrentFile { get; set; }

        public static event Action<string> OnSaveStart;

        public static event Action<string> OnSaveComplete;

        /// <summary>At boot: the default strategy, and the save sync that mirrors the files.</summary>
        public static void Init()
        {
            strategy = Default;
            _ = SaveSyncManager.Instance;
        }

        public static ISaveManager GetStrategy() => strategy;

        /// <summary>Runs the action with the given strategy in use, then restores the one before.</summary>
        public static void UsingStrategy(ISaveManager manager, Action action)
        {
            var previous = strategy;
            strategy = manager;
            try
            {
                action();
            }
            finally
            {
                strategy = previous;
            }
        }

        /// <summary>Writes the game as it is now to the file.</summary>
        public static void Save(string file) => strategy.Save(SaveGame.Capture(), file);

        /// <summary>Reads the file and continues the game it holds.</summary>
        public static void Load(string file) => SaveGame.Load(file).ApplySave(true);

        public static void Delete(string file)
        {
            strategy.Delete(file);
            SaveSyncManager.Mirror(file);
        }

        internal static void RaiseSaveStart(string file) => OnSaveStart?.Invoke(file);

        internal static void RaiseSaveComplete(string file) => OnSaveComplete?.Invoke(file);
    }

    /// <summary>One way of keeping a game: loads, saves and deletes it by path.</summary>
    public interface ISaveAdapter
    {
        void Load();

        void Load(string path);

        void Save(string path);

        void Delete(string path);

        Task SaveAsync(string path);
    }
}
