/*
 * Plain data describing one labelled feature with a value, description and display order.
 */
namespace Allevex.Mobile.Services.Payment.Models
{
    public class FeatureModel
    {
        public int Id { get; set; }
        public string Label { get; set; }
        public string FeatureValue { get; set; }
        public string Description { get; set; }
        public int OrderNo { get; set; }
    }
}
