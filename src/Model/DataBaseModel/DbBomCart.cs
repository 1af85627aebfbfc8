/*
 * SQLite row that stores one account's BOM cart as JSON, keyed by account number.
 */
using SQLite;

namespace Mellavio.Model.DataBaseModel
{
    public class DbBomCart
    {
        [PrimaryKey]
        public int AccountNumber { get; set; }

        public string Json { get; set; }
    }
}
