/*
 * Asynchronously downloads the resource at url into the file at destPath.
 */
using System.Threading.Tasks;

namespace TA.SW.Abstractions.Services.Common
{
    public interface IFileDownloader
    {
        Task Download(string url, string destPath);
    }
}
