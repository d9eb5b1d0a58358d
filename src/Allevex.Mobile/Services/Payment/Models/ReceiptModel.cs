/*
 * Plain data pairing receipt data with a product id and a reference id.
 */
namespace Allevex.Mobile.Services.Payment.Models
{
    public class ReceiptModel
    {
        public string ReceiptData { get; set; }
        public string ProductId { get; set; }
        public string ReferenceId { get; set; }
    }
}
