/*
 * Opens the ZXing mobile scanner with localized prompts and returns the decoded barcode result to
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velbedex.Core.Contracts.Services;
using Velbedex.Core.Managers.General;
using ZXing;
using ZXing.Mobile;

namespace Velbedex.Droid.Helpers {
    public class QrScannerService : IQrScannerService {
        public async Task<Result> ScanQrCode() {
            // With the custom overlay off, the scanner's built-in overlay shows TopText and
            // BottomText.
            MobileBarcodeScanner scanner = new MobileBarcodeScanner() {
                UseCustomOverlay = false,
                TopText = LocalisationManager.GetString("qrScanner_topText"),
                BottomText = LocalisationManager.GetString("qrScanner_bottomText")
            };

            // Restricting formats to QR_CODE keeps other barcode types from being decoded.
            MobileBarcodeScanningOptions options = new MobileBarcodeScanningOptions {
                PossibleFormats = new List<BarcodeFormat> {
                    BarcodeFormat.QR_CODE
                }
            };
            return await scanner.Scan(options);
        }
    }
}
