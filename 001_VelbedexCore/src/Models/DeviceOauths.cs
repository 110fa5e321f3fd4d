/*
 * Holds one string per platform, read from the "oauth" object of QrCodeDataModel.
 */
namespace Velbedex.Core.Models
{
    public class DeviceOauths
    {
        public string IOS { get; set; }

        public string Android { get; set; }
    }
}
