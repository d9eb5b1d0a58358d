/*
 * Plain data carrying a list of packages together with Stripe publishable key and account id.
 */
using System.Collections.Generic;

namespace Allevex.Mobile.Services.Payment.Models
{
    public class PackagesModel
    {
        public IEnumerable<PackageModel> Packages { get; set; }
        public string StripePublishableKey { get; set; }
        public int StripeAccountId { get; set; }

    }
}
