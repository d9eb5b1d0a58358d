/*
 * Plain data holding a receipt's validity, a status code and a DeviceGroupModel.
 */
using Allevex.Mobile.Services.DeviceGroup.Model;

namespace Allevex.Mobile.Services.Payment.Models
{
    public class ReceiptResponseModel
    {
        public bool IsValid { get; set; }
        public int StatusCode { get; set; }
        public DeviceGroupModel DeviceGroup { get; set; }
    }
}
