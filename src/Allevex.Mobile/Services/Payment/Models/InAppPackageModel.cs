/*
 * Plain data for a store subscription product; PaymentService.GetPackageDetails fills every field
 * except FeatureValue.
 */
namespace Allevex.Mobile.Services.Payment.Models
{
    public class InAppPackageModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Price { get; set; }
        public string ProductId { get; set; }
        public string FeatureValue { get; set; }

    }
}
