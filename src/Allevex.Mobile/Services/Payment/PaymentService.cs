/*
 * Wraps the in-app billing plugin for subscriptions and reports each outcome as an ApiResponse
 * with an HTTP status and a user-facing message instead of throwing. Each public billing method
 * connects first and disconnects in a finally block, so no store connection stays open between
 * calls and each call must connect for itself. Purchase and CheckPendingPurchase both fall back on
 * ValidatePreviousPurchases, which judges only the first subscription the store returns and
 * acknowledges it when needed. Exceptions are sent to App Center Crashes with a "Where" tag and
 * become generic failure messages. GetProductIdAsync is the only method that calls the HTTP
 * service; it asks the payment server which product id to use on the current platform.
 */
using Allevex.Mobile.Config;
using Allevex.Mobile.Services.Http;
using Allevex.Mobile.Settings;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.InAppBilling;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Allevex.Mobile.Services.Payment
{
    public class PaymentService : IPaymentService
    {
        public const string PurchasePayload = "dtppayload";
        /// <summary>
        /// User-facing failure texts shared by several methods: the first is returned when the
        /// store cannot be reached or returns no product, the second when an unexpected exception
        /// is caught.
        /// </summary>
        private const string ConnectionFailedErr = "Sorry, we weren't able to connect to the payment server. If this keeps happening, please contact customer support.";
        private const string SomethingWentWrong = "Sorry, something went wrong, please try again. If this keeps happening, please contact customer support.";

        /// <summary>
        /// Resolved from the Xamarin.Forms DependencyService once, when the instance is created;
        /// _verify is passed to the store purchase call and _settings is used only to record a
        /// pending purchase.
        /// </summary>
        private readonly IHttpService _http = DependencyService.Get<IHttpService>();
        private readonly IInAppBillingVerifyPurchase _verify = DependencyService.Get<IInAppBillingVerifyPurchase>();
        private readonly IAllevexSettings _settings = DependencyService.Get<IAllevexSettings>();

        /// <summary>
        /// Returns status OK when a subscription ends up purchased, either directly or through an
        /// existing purchase. Every other outcome goes through PurchaseFailure with a message for
        /// the user.
        /// </summary>
        public async Task<ApiResponse> Purchase(string productId)
        {
            try
            {
                var connected = await CrossInAppBilling.Current.ConnectAsync(true);
                if (!connected)
                {
                    // Returning here still runs the finally block, so DisconnectAsync is called
                    // even when the connection was never made.
                    return PurchaseFailure("Sorry, we couldn't connect to the billing server, please try again.");
                }
                var purchase = await CrossInAppBilling.Current.PurchaseAsync(productId, ItemType.Subscription, _verify);
                // A null purchase does not prove failure: after a half-second wait the store's
                // existing subscriptions are checked, and an OK result from
                // ValidatePreviousPurchases is treated as a successful purchase. Only if that
                // check fails is the null logged as an error.
                if (purchase is null)
                {
                    await Task.Delay(500);
                    var validateResponse = await ValidatePreviousPurchases();
                    if (validateResponse.IsSuccess)
                    {
                        return new ApiResponse { Status = HttpStatusCode.OK };
                    }
                    Crashes.TrackError(new NullReferenceException("Purchase object is null"), new Dictionary<string, string> { { "Where", "Payment.Purchase" } });
                    return PurchaseFailure(SomethingWentWrong);
                }
                if (purchase.State == PurchaseState.PaymentPending)
                {
                    Crashes.TrackError(new Exception($"Purchase.State={purchase.State}"));
                    // The pending purchase is stored as JSON in LastPurchase and reported to the
                    // caller as a failure; CheckPendingPurchase can later report it as purchased
                    // once the store finishes.
                    _settings.LastPurchase = JsonConvert.SerializeObject(purchase);
                    return PurchaseFailure("You payment is processing, please coma back in few minutes");
                }
                // Any state other than Purchased or PaymentPending is logged with its value and
                // returned as a failed payment.
                if (purchase.State != PurchaseState.Purchased)
                {
                    Crashes.TrackError(new Exception($"Purchase.State={purchase.State}"), new Dictionary<string, string> { { "Where", "Payment.Purchase" } });
                    return PurchaseFailure("Sorry, your payment failed. Please try again.");
                }
                // Acknowledgement is sent only for purchases not yet consumed, so a purchase that
                // is already acknowledged goes straight to OK.
                if (purchase.ConsumptionState == ConsumptionState.NoYetConsumed)
                {
                    await CrossInAppBilling.Current.AcknowledgePurchaseAsync(purchase.PurchaseToken);
                }
                return new ApiResponse { Status = HttpStatusCode.OK };
            }
            catch (InAppBillingPurchaseException iex)
            {
                var message = string.Empty;

                // Known store errors are mapped to friendlier texts; any other error shows the
                // exception's own message to the user.
                switch (iex.PurchaseError)
                {
                    case PurchaseError.AppStoreUnavailable: message = "Currently the app store seems to be unavailable. Try again later."; break;
                    case PurchaseError.BillingUnavailable: message = "Billing seems to be unavailable, please try again later."; break;
                    case PurchaseError.PaymentInvalid: message = "Payment seems to be invalid, please try again."; break;
                    case PurchaseError.PaymentNotAllowed: message = "Payment does not seem to be enabled/allowed, please try again."; break;
                    case PurchaseError.AlreadyOwned: message = "You already have a subscription."; break;
                    default: message = iex.Message; break;
                }

                Crashes.TrackError(iex, new Dictionary<string, string> { { "Where", "Payment.Purchase" } });
                return PurchaseFailure(message);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new Dictionary<string, string> { { "Where", "Payment.Purchase" } });
                return PurchaseFailure(SomethingWentWrong);
            }
            finally
            {
                // Runs on every exit path, including the early returns and both catch blocks.
                await CrossInAppBilling.Current.DisconnectAsync();
            }
        }

        /// <summary>
        /// Connects and then reports the state of the first existing subscription: OK if purchased,
        /// BadRequest if pending or in another state, NotFound if there are none, BadRequest if the
        /// store cannot be reached.
        /// </summary>
        public async Task<ApiResponse<bool>> CheckPendingPurchase()
        {
            try
            {
                var connected = await CrossInAppBilling.Current.ConnectAsync(true);
                if (!connected)
                {
                    return new ApiResponse<bool> { Status = HttpStatusCode.BadRequest, Message = "We are offline or can't connect, please try again later" };
                }

                return await ValidatePreviousPurchases();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new Dictionary<string, string> { { "Where", "Payment.Purchase" } });
                return new ApiResponse<bool> { Message = SomethingWentWrong, Status = HttpStatusCode.InternalServerError };
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }
        }
        /// <summary>
        /// Requires an open connection, because it calls the store without connecting; both callers
        /// connect first and disconnect afterwards. Every branch of the loop returns, so only the
        /// first purchase is ever examined. For example, with the list [PaymentPending, Purchased]
        /// the result is BadRequest "payment is processing" and the second entry is never seen. An
        /// empty list gives NotFound, and a null list would throw inside the caller's try block and
        /// be handled by its catch.
        /// </summary>
        private async Task<ApiResponse<bool>> ValidatePreviousPurchases()
        {
            var purchased = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.Subscription);

            foreach (var purchase in purchased)
            {
                if (purchase is { State: PurchaseState.Purchased })
                {
                    if (purchase.ConsumptionState == ConsumptionState.NoYetConsumed)
                    {
                        await CrossInAppBilling.Current.AcknowledgePurchaseAsync(purchase.PurchaseToken);
                    }

                    return new ApiResponse<bool> { Status = HttpStatusCode.OK };
                }
                else if (purchase is { State: PurchaseState.PaymentPending })
                {
                    return new ApiResponse<bool> { Status = HttpStatusCode.BadRequest, Message = "Your payment is processing, please come back in a few minutes" };
                }
                else
                {
                    // Puts the raw state name into the message, for example "Payment status:
                    // Failed".
                    return new ApiResponse<bool> { Status = HttpStatusCode.BadRequest, Message = $"Payment status: {purchase.State}" };
                }
            }
            return new ApiResponse<bool> { Status = HttpStatusCode.NotFound };
        }

        /// <summary>
        /// Returns the store's subscription purchases as given, with no filtering by state and no
        /// acknowledgement. If the connection fails, only a message is set; Status and Data are not
        /// assigned.
        /// </summary>
        public async Task<ApiResponse<IEnumerable<InAppBillingPurchase>>> GetPurchased()
        {
            try
            {
                var connected = await CrossInAppBilling.Current.ConnectAsync(true);
                if (!connected)
                {
                    return new ApiResponse<IEnumerable<InAppBillingPurchase>> { Message = "We are offline or can't connect, please try again later" };
                }
                var purchased = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.Subscription);
                return new ApiResponse<IEnumerable<InAppBillingPurchase>>
                {
                    Data = purchased,
                    Status = HttpStatusCode.OK,
                };
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new Dictionary<string, string> { { "Where", "Payment.Purchase" } });
                return new ApiResponse<IEnumerable<InAppBillingPurchase>> { Message = SomethingWentWrong, Status = HttpStatusCode.InternalServerError };
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }
        }

        /// <summary>
        /// Asks the store about a single product id and maps the first result into an
        /// InAppPackageModel. A failed connection and an empty result both fall through to the same
        /// ConnectionFailedErr response with status InternalServerError.
        /// </summary>
        public async Task<ApiResponse<Models.InAppPackageModel>> GetPackageDetails(string productId)
        {
            try
            {
                var connected = await CrossInAppBilling.Current.ConnectAsync(true);
                if (connected)
                {
                    var productDetails = await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.Subscription, new[] { productId });
                    var productDetail = productDetails.FirstOrDefault();

                    if (productDetail is not null)
                    {
                        return new ApiResponse<Models.InAppPackageModel>
                        {
                            Data = new Models.InAppPackageModel
                            {
                                Id = productDetail.ProductId,
                                Name = productDetail.Name,
                                Description = productDetail.Description,
                                Price = productDetail.LocalizedPrice + " " + productDetail.CurrencyCode,
                                ProductId = productId
                            },
                            Status = HttpStatusCode.OK,
                        };
                    }
                }
                return new ApiResponse<Models.InAppPackageModel>
                {
                    Message = ConnectionFailedErr,
                    Status = HttpStatusCode.InternalServerError,
                };
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new Dictionary<string, string> { { "Where", "Payment.GetPackageDetails" } });
                return new ApiResponse<Models.InAppPackageModel>
                {
                    Message = SomethingWentWrong,
                    Status = HttpStatusCode.InternalServerError,
                };
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }
        }

        /// <summary>
        /// Every purchase failure uses InternalServerError, including pending payments and an
        /// already owned subscription, so callers can tell these cases apart only by the message.
        /// </summary>
        private ApiResponse PurchaseFailure(string message)
        {
            return new ApiResponse
            {
                Message = message,
                Status = HttpStatusCode.InternalServerError,
            };
        }
        /// <summary>
        /// Does not connect to the billing store. "Android" maps to "Google" and every other
        /// platform to "Apple", so the URL becomes PaymentUrl followed by "product/Google" or
        /// "product/Apple". PaymentUrl must end with a slash, because nothing is inserted between
        /// it and "product".
        /// </summary>
        public Task<ApiResponse<string>> GetProductIdAsync()
        {
            var productId = Device.RuntimePlatform == "Android" ? "Google" : "Apple";

            return _http.GetJson<string>($"{ConfigContainer.Instance.PaymentUrl}product/{productId}");
        }

    }
}
