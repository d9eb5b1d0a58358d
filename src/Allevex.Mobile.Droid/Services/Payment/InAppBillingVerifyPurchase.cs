/*
 * Checks a Google Play purchase with the app's payment server. The signed purchase JSON is read
 * for its product id and purchase token, which are sent along with the stored ReferenceId. On a
 * successful response, the returned device group and its code are saved into settings.
 */
using System.Threading.Tasks;
using Allevex.Mobile.Config;
using Allevex.Mobile.Services.Http;
using Allevex.Mobile.Services.Payment.Models;
using Allevex.Mobile.Settings;
using Newtonsoft.Json;
using Plugin.InAppBilling;
using Xamarin.Forms;

namespace Allevex.Mobile.Droid.Services.Payment {
    public class InAppBillingVerifyPurchase : IInAppBillingVerifyPurchase {
        private IAllevexSettings _settings => DependencyService.Get<IAllevexSettings>();
        private IHttpService _http => DependencyService.Get<IHttpService>();

        public async Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null) {
            var data = JsonConvert.DeserializeObject<SignedDataModel>(signedData);
            
            var model = new ReceiptModel()
            {
                ProductId = data.productId,
                ReceiptData = data.purchaseToken,
                ReferenceId = _settings.ReferenceId
            };
            
            var result = await _http.PostJson<ReceiptResponseModel>(ConfigContainer.Instance.PaymentUrl + "payment/verify/google", model);

            if (result.IsSuccess)
            {
                _settings.DeviceGroup = result.Data.DeviceGroup;
                _settings.FamilyCode = result.Data.DeviceGroup?.Code;
            }

            // Returns true only when the request succeeded and the server marked the receipt
            // valid; settings can be updated even when the receipt is not valid.
            return result.IsSuccess && result.Data.IsValid;
        }

        /// <summary>
        /// The property names match the lower-camel keys of the signed purchase JSON.
        /// </summary>
        class SignedDataModel {
            public string orderId { get; set; }
            public string packageName { get; set; }
            public string productId { get; set; }
            public long purchaseTime { get; set; }
            public int purchaseState { get; set; }
            public string developerPayload { get; set; }
            public string purchaseToken { get; set; }
            public bool autoRenewing { get; set; }
        }
    }
}
