/*
 * Declares asynchronous file operations addressed by name: existence check, text save and load,
 * file listing, and deletion.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace com.jalletix.prog
{
    public interface IFileWorker
    {
        Task<bool> ExistsAsync(string filename);
        Task SaveTextAsync(string filename, string text);
        Task<string> LoadTextAsync(string filename);
        Task<IEnumerable<string>> GetFilesAsync();
        Task DeleteAsync(string filename);
    }
}
