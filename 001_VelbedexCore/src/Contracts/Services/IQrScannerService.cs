using System.Threading.Tasks;
using ZXing;

namespace Velbedex.Core.Contracts.Services
{
    /// <summary>
    /// Scans a QR code and returns the ZXing Result. GetTokenAsync takes a QrCodeDataModel, which
    /// is the sign-in data read from a code.
    /// </summary>
    public interface IQrScannerService
    {
        /// <summary>
        /// Scans the qr code.
        /// </summary>
        Task<Result> ScanQrCode();
    }
}
