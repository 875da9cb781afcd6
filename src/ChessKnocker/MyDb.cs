/*
 * Wraps one lazily opened SQLite async connection to the app's game database. Every public method
 * first awaits Init, which opens the file and creates the DbGameData and DbGameMoves tables on
 * first use. Games are stored as a data row plus a moves row sharing one Id, and are saved,
 * queried and deleted through the single Instance.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ChessKnocker
{
    internal class MyDb
    {
        public const string DatabaseFilename = "chessbear.s3db";

        public const SQLiteOpenFlags Flags =
            // open the database in read/write mode
            SQLiteOpenFlags.ReadWrite |
            // create the database if it doesn't exist
            SQLiteOpenFlags.Create |
            // enable multi-threaded database access
            SQLiteOpenFlags.SharedCache;

        public static string DatabasePath => Path.Combine(FileSystem.AppDataDirectory, DatabaseFilename);

        private SQLiteAsyncConnection Database;

        private MyDb() { }

        private async Task Init()
        {
            // Once the connection exists, later calls return at once, so the table creation runs
            // only for the first call that gets here.
            if (Database is not null)
                return;

            Database = new SQLiteAsyncConnection(DatabasePath, Flags);
            await Database.CreateTableAsync<DbGameData>();
            await Database.CreateTableAsync<DbGameMoves>();
        }

        public async Task<List<DbGameData>> GetGameDataAsync(string player, ChessBasis.Zeitkontrolle.ZkTyp zkTyp)
        {
            await Init();
            // Returns every game of the player in that time-control type, whether they played
            // White or Black.
            return await Database.Table<DbGameData>().Where(t =>
                    t.ZkTyp == zkTyp &&
                    (t.White == player || t.Black == player))
                .ToListAsync();
        }

        public async Task<List<DbGameMoves>> GetGameMovesAsync(IList<int> gameIds)
        {
            await Init();
            // The Contains call filters by the given id list. An empty list gives no rows.
            return await Database.Table<DbGameMoves>().Where(t => gameIds.Contains(t.Id)).ToListAsync();
        }

        public async Task RemoveBlindTypNullsAsync()
        {
            await Init();
            // Existing rows whose BlindTyp is null are set to 0, so the BlindTyp equality filter
            // in GetLastNGameDatasAsync can match them.
            await Database.QueryAsync<DbGameData>(
                "UPDATE [DbGameData] SET BlindTyp = 0 WHERE BlindTyp is null");
        }

        public async Task<List<DbGameData>> GetLastNGameDatasAsync(string player,
            ChessBasis.Zeitkontrolle.ZkTyp zkTyp, ChessBasis.BlindTyp blindTyp, int n)
        {
            await Init();
            // Highest Ids come first, so this yields up to n of the most recently inserted
            // matching games.
            return await Database.Table<DbGameData>().Where(t =>
                        t.ZkTyp == zkTyp &&
                        (t.White == player || t.Black == player) && t.BlindTyp == blindTyp)
                    .OrderByDescending(t => t.Id).Take(n)
                .ToListAsync();
        }

        public async Task<List<DbGameData>> GetGameDatasAsync(string player, int offset = 0, int count = 100)
        {
            await Init();
            // Pages newest first. For example, offset 200 with count 100 returns the third page.
            // The player name is passed as a parameter, while count and offset are integers placed
            // into the text.
            string query =
                $@"SELECT * FROM [DbGameData] WHERE White=? OR Black=?  
                ORDER BY id DESC LIMIT {count} OFFSET {offset};";
            return await Database.QueryAsync<DbGameData>(query, player, player);
        }

        public async Task<DbGameData?> GetGameDataAsync(int id)
        {
            await Init();
            return await Database.Table<DbGameData>().Where(i => i.Id == id).FirstOrDefaultAsync();
        }

        public async Task<int> SaveGameAsync(DbGame dbGame)
        {
            await Init();
            // An Id of 0 marks a game not yet stored. Otherwise both rows are updated under the
            // existing Id.
            if (dbGame.Data.Id != 0)
            {
                await Database.UpdateAsync(dbGame.Data);
                return await Database.UpdateAsync(new DbGameMoves(dbGame.Data.Id, dbGame.Moves));
            }

            // sqlite-net writes the new auto-increment key back into Data.Id, so the moves row
            // gets the same Id. The returned count is from the moves operation.
            await Database.InsertAsync(dbGame.Data);
            return await Database.InsertAsync(new DbGameMoves(dbGame.Data.Id, dbGame.Moves));
        }

        public async Task<int> DeleteGameAsync(int id)
        {
            await Init();
            // Deletion is by primary key, so objects carrying only the Id are enough. The moves
            // row is removed before the data row.
            await Database.DeleteAsync(new DbGameMoves(id, null));
            return await Database.DeleteAsync(new DbGameData(id));
        }

        public static MyDb Instance = new MyDb();
    }
}
