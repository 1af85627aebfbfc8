/*
 * Stores local cart rows in a SQLite file, with one table for DbCart and one for DbBomCart, each
 * looked up by account number. Every method opens its own async connection to the same file path,
 * so no connection is shared between calls. CreateDataBase has to run before the other methods use
 * the tables.
 */
using Mellavio.Model;
using Mellavio.Model.DataBaseModel;
using Mellavio.Utility;
using SQLite;
using System.Linq;
using System.Threading.Tasks;

namespace Mellavio.Controllers
{
    public static class DBController
    {
        static SQLiteAsyncConnection NewConnection()
        {
            // Dates are stored as ticks rather than as text.
            return new SQLiteAsyncConnection(FileHelper.Current.GetLocalFilePath(Constants.dbName), storeDateTimeAsTicks: true);
        }

        public static async Task CreateDataBase()
        {
            var db = NewConnection();
            // CreateTableAsync creates a missing table and adds new columns to an existing one, so
            // it can run on every start.
            await db.CreateTableAsync<DbCart>();
            await db.CreateTableAsync<DbBomCart>();
        }

        /// <summary>
        /// Upsert keyed on AccountNumber in one statement, so each account keeps at most one cart
        /// row and a load started after the save reads the saved cart.
        /// </summary>
        public static async Task SaveCartItem(DbCart item)
        {
            var db = NewConnection();
            await db.InsertOrReplaceAsync(item);
        }

        public static async Task<DbCart> GetCartItem(int accountNumber)
        {
            var db = NewConnection();
            return await db.Table<DbCart>().Where(x => x.AccountNumber == accountNumber).FirstOrDefaultAsync();
        }

        public static async Task SaveCartItem(DbBomCart item)
        {
            var db = NewConnection();
            // InsertOrReplaceAsync replaces the row whose primary key matches this item, and
            // otherwise inserts it.
            await db.InsertOrReplaceAsync(item);
        }

        public static async Task<DbBomCart> GetBomCartItem(int accountNumber)
        {
            var db = NewConnection();
            // Returns the first row for the account, or null when there is none.
            return await db.Table<DbBomCart>().Where(x => x.AccountNumber == accountNumber).FirstOrDefaultAsync();
        }

        public static async Task RemoveCartItem(int accountNumber)
        {
            var db = NewConnection();
            var item = await db.Table<DbCart>().Where(x => x.AccountNumber == accountNumber).FirstOrDefaultAsync();
            // A missing row is an error here, not a no-op, and the exception reaches the caller.
            if (item == null) throw new System.Exception("Item was not found in DataBase!");
            await db.DeleteAsync(item);
        }

        public static async Task RemoveBOMCartItem(int accountNumber)
        {
            var db = NewConnection();
            var item = await db.Table<DbBomCart>().Where(x => x.AccountNumber == accountNumber).FirstOrDefaultAsync();
            if (item == null) throw new System.Exception("Item was not found in DataBase!");
            await db.DeleteAsync(item);
        }
    }
}
