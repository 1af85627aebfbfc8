/*
 * Associate account read from JSON, with a sequence, number and name.
 */
using Mellavio.Utility;
using Newtonsoft.Json;

namespace Mellavio.Model
{
    public class AssociateAccount
    {
        [JsonProperty("Sequence")]
        public int Sequence { get; set; }

        [JsonProperty("Account_Number")]
        public int AccountNumber { get; set; }

        [JsonProperty("Account_Name")]
        public string AccountName { get; set; }

        /// <summary>
        /// Matches on the name or on the account number as decimal text, so "12" matches account
        /// 3120.
        /// </summary>
        public bool ContainsString(string text) => AccountName.ContainsString(text) || AccountNumber.ToString().ContainsString(text);
    }
}
