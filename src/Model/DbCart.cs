/*
 * SQLite row that holds one serialized cart per account number, the primary key.
 */
using SQLite;

namespace Mellavio.Model
{
    public class DbCart
    {
        [PrimaryKey]
        public int AccountNumber { get; set; }

        public string Json { get; set; }
    }
}
