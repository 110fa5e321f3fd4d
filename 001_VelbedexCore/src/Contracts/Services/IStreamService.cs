using System.IO;

namespace Velbedex.Core.Contracts.Services
{
    /// <summary>
    /// Opens read and write streams for files, such as attachments fetched by DownloadFile. Streams
    /// from this service should be ended through Close.
    /// </summary>
    public interface IStreamService
    {
        /// <summary>
        /// Gets the file stream.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>File stream</returns>
        Stream GetFileStream(string filePath);

        /// <summary>
        /// Gets the write file stream.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>Write file stream</returns>
        Stream GetWriteFileStream(string fileName);


        /// <summary>
        /// Gets the file path.
        /// </summary>
        /// <value>
        /// The file path.
        /// </value>
        string FilePath { get; }
        
        /// <summary>
        /// Closes stream to a file.
        /// </summary>
        void Close();
    }
}
