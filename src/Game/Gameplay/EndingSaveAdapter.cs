/*
 * Save adapter around one prebuilt SaveGame: Save passes it and the path to
 * SaveService.GetStrategy(), while the load, delete and async save methods throw
 * NotSupportedException, so only synchronous saving works.
 */
using System.Threading.Tasks;
using MimeDex.EventSystem;

namespace Game.Gameplay
{
    public class EndingSaveAdapter : ISaveAdapter
    {
        private SaveGame saveGame;

        public EndingSaveAdapter(SaveGame saveGame)
        {
            this.saveGame = saveGame;
        }

        public void Load()
        {
            throw new System.NotSupportedException();
        }

        public void Load(string path)
        {
            throw new System.NotSupportedException();
        }

        public void Save(string path)
        {
            SaveService.GetStrategy().Save(saveGame, path);
        }

        public void Delete(string path)
        {
            throw new System.NotSupportedException();
        }

        public async Task SaveAsync(string path)
        {
            throw new System.NotSupportedException();
        }
    }
}
