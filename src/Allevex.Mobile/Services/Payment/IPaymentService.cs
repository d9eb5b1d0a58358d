/*
 * Declares the in-app purchase contract; each operation is asynchronous and returns its result
 * wrapped in an ApiResponse, with Purchase returning no payload.
 */
using Allevex.Mobile.Services.Http;
using Allevex.Mobile.Services.Payment.Models;
using Plugin.InAppBilling;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Allevex.Mobile.Services.Payment
{
    public interface IPaymentService
    {
        Task<ApiResponse<string>> GetProductIdAsync();
        /// <summary>
        /// Takes a product id string, the same type GetProductIdAsync returns.
        /// </summary>
        Task<ApiResponse<InAppPackageModel>> GetPackageDetails(string productId);
        Task<ApiResponse> Purchase(string productId);
        Task<ApiResponse<bool>> CheckPendingPurchase();
        Task<ApiResponse<IEnumerable<InAppBillingPurchase>>> GetPurchased();
    }
}
