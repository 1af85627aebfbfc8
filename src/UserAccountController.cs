/*
 * Builds job-management query URLs for the account list, delayed material counts and order
 * details, each handling failure differently: GetAccounts lets errors propagate, DownloadMaterials
 * returns null and GetOrderDetail returns an empty list.
 */
using Mellavio.Model;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Mellavio
{
    public class UserAccountController : BaseController
    {
        public static async Task<List<UserAccount>> GetAccounts()
        {
            return await GetAccounts(null, null);
        }

        public static async Task<List<UserAccount>> GetAccounts(int? accountNumber, string accountType)
        {
            // Optional filters are appended only when present, e.g. account 1234 with type CJ adds
            // &AccountNumber=1234&AccountType=CJ; a blank or whitespace type is dropped.
            string accountNumberArg = accountNumber.HasValue ? String.Format("&AccountNumber={0}", accountNumber.Value) : "";
            string accountTypeArg = !String.IsNullOrWhiteSpace(accountType) ? "&AccountType=" + accountType : "";
            var requestUri = BASE_URL + "appname=IFSJobManagement&prgname=HTTP&arguments=-AHTTPJobManagement%23EPGetAccountList" + accountNumberArg + accountTypeArg;
            return await Get<List<UserAccount>>(requestUri);
        }

        public static async Task<List<Material>> DownloadMaterials()
        {
            // Uses the current account number, so an account must be selected first.
            var requestUri = BASE_URL + "appname=IFSJobManagement&prgname=HTTP&arguments=-AHTTPJobManagement%23EPCheckDelayedCounts&AN8=" + AppContext.Current.AccountNumber.ToString();
			try
			{
				return await Get<List<Material>>(requestUri);
			}
			catch (Exception ex)
			{
				Crashes.TrackError(ex);
				return null;
			}
		}
		
		public static async Task<List<OrderDetail>> GetOrderDetail(MaterialType type, Status status)
        {
            // The enums are sent as their integer values.
            var requestUri = String.Format(BASE_URL + "appname=IFSJobManagement&prgname=HTTP&arguments=-AHTTPJobManagement%23EPGetOrderDetailv2&AN8={0}&MatType={1}&Status={2}", AppContext.Current.AccountNumber, (int)type, (int)status);
			try
			{
				var detail = await Get<List<OrderDetail>>(requestUri);
				// On success the details and the late flag are stored on AppContext.Current; after
				// a failure both keep their previous values.
				AppContext.Current.OrderDetails = detail;
                AppContext.Current.IsLate = status == Status.Late;
                return detail;
			}
			catch (Exception ex)
			{
                Crashes.TrackError(ex);
                return new List<OrderDetail>();
            }
		}
    }
}
