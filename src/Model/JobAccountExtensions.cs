/*
 * Helpers over UserAccount lists and single accounts. They count accounts by type code, give a
 * sort key by type, and test a case-insensitive search match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static System.StringComparison;

namespace Mellavio.Model
{
    public static class JobAccountExtensions
    {
        /// <summary>
        /// Each counter treats a null list as empty and compares the type code exactly, so "e" or
        /// "CJ " is not counted.
        /// </summary>
        public static int EmployeesCount(this List<UserAccount> list)
        {
            if (list == null)
                return 0;
            return list.Count(x => x.AccountType == "E");
        }

        public static int ParentAccountsCount(this List<UserAccount> list)
        {
            if (list == null)
                return 0;

            return list.Count(x => x.AccountType == "C");
        }

        public static int JobAccountsCount(this List<UserAccount> list)
        {
            if (list == null)
                return 0;

            return list.Count(x => x.AccountType == "CJ");
        }

        /// <summary>
        /// Sort key that puts employees first (0) and parent accounts next (1). Job accounts,
        /// unknown types and a null type all share 999. The account itself must be non-null.
        /// </summary>
        public static int Sequence(this UserAccount account)
        {
            switch (account.AccountType)
            {
                case UserAccount.EMPLOYEE:
                    return 0;

                case UserAccount.PARENT_ACCOUNT:
                    return 1;

                default:
                    return 999;
            }
        }

        /// <summary>
        /// A null account never matches, and null or empty text matches every account. Otherwise
        /// the name or the decimal account number must contain the text, ignoring case under the
        /// current culture. For example, "ac" matches "Acme". A null name falls through to the
        /// number check.
        /// </summary>
        public static bool Contains(this UserAccount account, string text)
        {
            if (account == null)
                return false;

            if (string.IsNullOrEmpty(text))
                return true;

            if (account.AccountName?.Contains(text, CurrentCultureIgnoreCase) ?? false)
                return true;

            if (account.AccountNumber.ToString().Contains(text, CurrentCultureIgnoreCase))
                return true;

            return false;
        }
    }
}
