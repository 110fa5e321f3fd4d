/*
 * Handler signature receiving the sender and the path of a downloaded file.
 */
namespace Velbedex.Core.ViewModels
{
    public delegate void FileDownloadedEventHandler(object sender, string pathToFile);
}
