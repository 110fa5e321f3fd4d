/*
 * Opens files as streams: read-only for existing paths, or newly created in the public Downloads
 * directory under a name that does not clash. The last stream opened is kept so Close can close
 * it.
 */
using System;
using System.IO;
using Android.OS;
using Velbedex.Core.Contracts.Services;

namespace Velbedex.Droid.Helpers {
    public class StreamService : IStreamService {
        FileStream _fileStream;

        public Stream GetFileStream(string filePath) {
            // A missing file yields null rather than an exception.
            if (File.Exists(filePath)) {
                _fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                return _fileStream;
            } else {
                return null;
            }
        }

        public string FilePath {
            get; protected set;
        }

        public Stream GetWriteFileStream(string fileName) {
            var externalStoragePublicDirectory = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);
            var path = System.IO.Path.Combine(externalStoragePublicDirectory.AbsolutePath, fileName);
            if (File.Exists(path)) {
                path = MakeUnique(path);
            }
            // FilePath records the final, possibly renamed, path of the file being written.
            FilePath = path;
            _fileStream = File.Create(path);
            return _fileStream;
        }

        /// <summary>
        /// Appends a space and a counter before the extension until the name is free; for example,
        /// if report.pdf and report 1.pdf exist, it returns report 2.pdf.
        /// </summary>
        private string MakeUnique(string path) {
            string dir = System.IO.Path.GetDirectoryName(path);
            string name = System.IO.Path.GetFileNameWithoutExtension(path);
            string ext = System.IO.Path.GetExtension(path);

            for (int i = 1; ; ++i) {
                if (!File.Exists(path))
                    return path;
                path = System.IO.Path.Combine(dir, name + " " + i + ext);
            }
        }

        public void Close() {
            _fileStream?.Close();
        }
    }
}
