namespace Velbedex.Core.Models
{
    using System;
    using System.Windows.Input;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Acr.UserDialogs;
    using MvvmCross.Core.ViewModels;
    using MvvmCross.Platform;
    using Plugin.FilePicker.Abstractions;
    using Velbedex.Core.Contracts.Services;
    using Velbedex.Core.Managers.General;

    /// <summary>
    /// File data model.
    /// </summary>
    public class FileDataModel
    {
        /// <summary>
        /// The index of last dot in the full name.
        /// </summary>
        private int _dotIndex = -1;

        /// <summary>
        /// The full name.
        /// </summary>
        private string _fullName;

        /// <summary>
        /// The identifier.
        /// </summary>
        private int _id = -1;

        /// <summary>
        /// Saves the delegate that will be called from within FileDataModel onDelete Command.
        /// </summary>
        private DeleteItemDelegate _deleteFileDelegate;

        /// <summary>
        /// The optional stream which can be set.
        /// </summary>
        private Stream _stream;

        /// <summary>
        /// Initialization constructor.
        /// </summary>
        /// <param name="item">Item that was picked from the device.</param>
        /// <param name="deleteItemDelegate">Delete item delegate.</param>
        public FileDataModel(FileData item, DeleteItemDelegate deleteItemDelegate)
        {
            // Reads DataArray only for its length; the bytes are not kept.
            FullName = item.FileName;
            DataLength = item.DataArray.Length;
            FilePath = item.FilePath;
            _deleteFileDelegate = deleteItemDelegate;
        }

        /// <summary>
        /// Takes ownership of the stream; CloseStream disposes it. Length must be supported or this
        /// throws.
        /// </summary>
        public FileDataModel(string fullName, string path, DeleteItemDelegate deleteItemDelegate, Stream stream)
        {
            FullName = fullName;
            DataLength = stream.Length;
            FilePath = path;
            _stream = stream;
            _deleteFileDelegate = deleteItemDelegate;
        }

        /// <summary>
        /// No path or stream, so GetFileStream asks the stream service with a null path.
        /// </summary>
        public FileDataModel(string fullName, int size, DeleteItemDelegate deleteItemDelegate)
        {
            FullName = fullName;
            DataLength = size;
            _deleteFileDelegate = deleteItemDelegate;
        }

        /// <summary>
        /// Delete item delegate.
        /// </summary>
        public delegate void DeleteItemDelegate(FileDataModel item);

        /// <summary>
        /// Sets the delete item delegate.
        /// </summary>
        /// <param name="delegateToSet">Delegate to set.</param>
        public void SetDeleteDelegate(DeleteItemDelegate delegateToSet)
        {
            _deleteFileDelegate = delegateToSet;
        }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public int Id
        {
            get => _id;
            set => _id = value;
        }

        /// <summary>
        /// Gets or sets the full name.
        /// </summary>
        /// <value>The full name.</value>
        public string FullName
        {
            get => _fullName;
            set
            {
                _fullName = value;
                _dotIndex = -1;
            }
        }

        /// <summary>
        /// Gets or sets the full path to the file.
        /// </summary>
        /// <value>The file path.</value>
        public string FilePath { get; set; }

        /// <summary>
        /// Gets the short name.
        /// </summary>
        /// <value>The short name.</value>
        public string ShortName
        {
            get
            {
                // The dot position is cached on first use until FullName changes; a name with no
                // dot is searched again each time.
                if (_dotIndex == -1)
                {
                    _dotIndex = FullName.LastIndexOf('.');
                }
                if (_dotIndex != -1)
                {
                    string shortName = FullName.Substring(0, _dotIndex);

                    // Cuts the name without extension at 30 characters and adds "...", e.g. a
                    // 40-character name shows 30 plus "...".
                    return shortName.Length > 30 ? $"{shortName.Substring(0, 30)}..." : shortName;
                }

                return FullName.Length > 30 ? $"{FullName.Substring(0, 30)}..." : FullName;
            }
        }

        /// <summary>
        /// Gets the file type.
        /// </summary>
        /// <value>The file type.</value>
        public string FileType
        {
            get
            {
                if (_dotIndex == -1)
                {
                    _dotIndex = FullName.LastIndexOf('.');
                }

                // Split on every dot and take the last part, so "a.b.tar.gz" gives "gz".
                if (_dotIndex != -1)
                {
                    string[] parts = FullName.Split('.');
                    if (parts.Length > 1)
                    {
                        return parts[parts.Length - 1];
                    }
                }

                return string.Empty;
            }
        }

        public long DataLength { get; set; }

        /// <summary>
        /// Same rounding-down labels as the attachment model, but on a long, so larger Gb values
        /// appear.
        /// </summary>
        public string FileTypeAndSizeLabel
        {
            get
            {
                var value = DataLength;
                if (value >= 1073741824)
                    return $"{FileType.ToUpper()} - {value / 1073741824}Gb";

                if (value >= 1048576)
                    return $"{FileType.ToUpper()} - {value / 1048576}Mb";

                if (value >= 1024)
                    return $"{FileType.ToUpper()} - {value / 1024}Kb";

                return $"{FileType.ToUpper()} - {value}b";
            }
        }

        /// <summary>
        /// A new command object is built on every read of this property.
        /// </summary>
        public ICommand DeleteFileCommand => new MvxAsyncCommand(async () =>
        {
            if (await Mvx.Resolve<IUserDialogs>().ConfirmAsync(new ConfirmConfig
            {
                Message = LocalisationManager.GetString("deleteFile_confirmationDetails"),
                Title = LocalisationManager.GetString("deleteFile_confirmationTitle"),
                OkText = LocalisationManager.GetString("deleteFile_okText"),
                CancelText = LocalisationManager.GetString("deleteFile_cancelText")
            }))
            {
                // Deletion happens only after the user confirms; without a delegate, confirming
                // does nothing.
                _deleteFileDelegate?.Invoke(this);
            }
        });

        public bool Uploaded { get; set; }

        /// <summary>
        /// Prefers the stream given at construction, otherwise opens the file by path through the
        /// stream service.
        /// </summary>
        public Stream GetFileStream()
        {
            return _stream ?? Mvx.Resolve<IStreamService>()
                .GetFileStream(FilePath);
        }

        /// <summary>
        /// Disposes the owned stream once and clears it; otherwise tells the stream service to
        /// close the stream it opened.
        /// </summary>
        public void CloseStream()
        {
            if (_stream != null)
            {
                _stream.Dispose();
                _stream = null;
            }
            else
            {
                Mvx.Resolve<IStreamService>()
                    .Close();
            }
        }
    }
}
