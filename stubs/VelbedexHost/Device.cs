// Stand-in for the phone itself: the platform services whose only implementations are the
// Android ones (camera, files, device security, device info) and the file picker.
using System;
using System.IO;
using System.Threading.Tasks;
using Acr.Settings;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using Plugin.FilePicker.Abstractions;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.Contracts.Services;
using Velbedex.Core.Enums;
using Velbedex.Core.Models;
using Velbedex.Core.ViewModels;
using ZXing;

namespace VelbedexHost
{
    public class Device : IDeviceService, IGetIdentifierService, IQrScannerService, IStreamService, ISecurityService, IFilePicker
    {
        private readonly Phone _phone;
        private Stream _fileStream;

        public Device(Phone phone, string dataFolder, bool hasPasscode)
        {
            _phone = phone;
            DownloadsFolder = Path.Combine(dataFolder, "Downloads");
            HasPasscode = hasPasscode;
        }

        public string DownloadsFolder { get; }

        /// <summary>
        /// Whether the device is locked with a passcode, a setting of the stand-in device.
        /// </summary>
        public bool HasPasscode { get; set; }

        public DevicePlatform GetPlatform() => DevicePlatform.Android;

        /// <summary>
        /// The stand-in phone has no push provider, so it has no push id.
        /// </summary>
        public string GetIdentifier() => null;

        public DeviceInfoModel GetDeviceInfo() => new DeviceInfoModel
        {
            DeviceName = Environment.MachineName,
            ModelName = "VelbedexHost",
            ModelIdentifier = "Stand-in VelbedexHost",
            DeviceType = "mobile"
        };

        /// <summary>
        /// The camera: the scanned text is the user's next line.
        /// </summary>
        public async Task<Result> ScanQrCode()
        {
            var text = await _phone.Ask("[camera] Enter the QR code's text:");
            return new Result(text, null, null, BarcodeFormat.QR_CODE);
        }

        public async Task<FileData> PickFile()
        {
            var path = await _phone.Ask("[file picker] Enter a file's path (empty: cancel):");
            return string.IsNullOrWhiteSpace(path) ? null : new FileData(path.Trim());
        }

        public string FilePath { get; private set; }

        public Stream GetFileStream(string filePath)
        {
            return _fileStream = File.Exists(filePath) ? File.OpenRead(filePath) : null;
        }

        /// <summary>
        /// Creates the file in the downloads folder, numbering the name if it is taken.
        /// </summary>
        public Stream GetWriteFileStream(string fileName)
        {
            Directory.CreateDirectory(DownloadsFolder);
            var path = Path.Combine(DownloadsFolder, fileName);
            for (var i = 1; File.Exists(path); i++)
            {
                path = Path.Combine(DownloadsFolder, $"{Path.GetFileNameWithoutExtension(fileName)} {i}{Path.GetExtension(fileName)}");
            }
            FilePath = path;
            return _fileStream = File.Create(path);
        }

        public void Close()
        {
            _fileStream?.Close();
        }

        public SecurityStatus CheckPasswordSet() => HasPasscode ? SecurityStatus.Checked : SecurityStatus.NonPassword;

        public void CloseApp()
        {
            var settingsManager = Mvx.Resolve<ISettingsManager>();
            settingsManager.IsSecurityCheckNeeded = false;
            settingsManager.Token = string.Empty;
            settingsManager.BaseUrl = string.Empty;
            settingsManager.ShortBaseUrl = string.Empty;
            settingsManager.RefreshToken = string.Empty;
            settingsManager.DeviceRegistered = false;
            Mvx.Resolve<IMvxViewDispatcher>().ChangePresentation(new ClearHistoryPresentationHint());
        }

        public void StartSecurityChecking()
        {
            Mvx.Resolve<IMvxViewDispatcher>().ShowViewModel(new MvxViewModelRequest { ViewModelType = typeof(SecurityViewModel) });
        }
    }
}
