/*
 * Fills a StackPanel with the files in one SFTP directory, skipping the "." and ".." entries. It
 * awaits each file load before starting the next, so items are added in the order the listing
 * returns them.
 */
using Centurion_v1._0.Centurion.Infrastructure;
using Renci.SshNet.Sftp;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Centurion_v1._0.Centurion.App
{
    public class FileItemHandler
    {
        public static async Task LoadFilesIntoStackpanel(StackPanel stackpanel, string path)
        {
            var data = await SFTPConnector.ListFilesInDirectory(path);
            foreach (ISftpFile file in data)
            {
                if (file.Name != "." && file.Name != "..")
                {
                    await FileLoader.LoadSingleSftpFile(file.FullName, stackpanel);
                }
            }
        }
    }
}
