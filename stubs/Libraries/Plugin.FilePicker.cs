// Stand-in for Plugin.FilePicker (not served by the registry): the picked file's data. The
// host sets the picker, which asks the user for a file.
using System.IO;
using System.Threading.Tasks;

namespace Plugin.FilePicker.Abstractions
{
    public interface IFilePicker
    {
        /// <summary>
        /// Null when the user cancels.
        /// </summary>
        Task<FileData> PickFile();
    }

    public class FileData
    {
        public FileData(string filePath)
        {
            FilePath = filePath;
            FileName = Path.GetFileName(filePath);
            DataArray = File.ReadAllBytes(filePath);
        }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        public byte[] DataArray { get; }

        public Stream GetStream()
        {
            return new MemoryStream(DataArray);
        }
    }
}

namespace Plugin.FilePicker
{
    using Plugin.FilePicker.Abstractions;

    public static class CrossFilePicker
    {
        public static IFilePicker Current { get; set; }
    }
}
