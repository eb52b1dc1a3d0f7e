// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Storage, which MonoGame does not have.
// A small working replacement: the device selector completes at once with a connected device, and a
// container is a real folder under a per-user data folder, so saves last between runs.
using System;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>An operation that has already finished when it is handed out.</summary>
    internal sealed class CompletedResult : IAsyncResult
    {
        public CompletedResult(object state, object value) { AsyncState = state; Value = value; }
        public object Value { get; }
        public object AsyncState { get; }
        public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);
        public bool CompletedSynchronously => true;
        public bool IsCompleted => true;

        public static IAsyncResult Run(object value, AsyncCallback callback, object state)
        {
            var result = new CompletedResult(state, value);
            callback?.Invoke(result);
            return result;
        }
    }

    public sealed class StorageDevice
    {
        /// <summary>Folder that holds every container; a test may point it elsewhere.</summary>
        public static string RootDirectory { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            "SavedGames");

        public bool IsConnected => true;

        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return CompletedResult.Run(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedResult)result).Value;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return CompletedResult.Run(displayName, callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            string folder = Path.Combine(RootDirectory, (string)((CompletedResult)result).Value);
            Directory.CreateDirectory(folder);
            return new StorageContainer(folder);
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        readonly string folder;

        internal StorageContainer(string folder) { this.folder = folder; }

        public bool IsDisposed { get; private set; }

        // Names use '\' as on Windows; here it separates folders too.
        string PathOf(string name)
        {
            if (IsDisposed) throw new ObjectDisposedException(nameof(StorageContainer));
            return Path.Combine(folder, name.Replace('\\', '/'));
        }

        public bool FileExists(string file) => File.Exists(PathOf(file));
        public bool DirectoryExists(string directory) => Directory.Exists(PathOf(directory));
        public void CreateDirectory(string directory) => Directory.CreateDirectory(PathOf(directory));
        public void DeleteFile(string file) => File.Delete(PathOf(file));
        public Stream CreateFile(string file) => File.Create(PathOf(file));
        public Stream OpenFile(string file, FileMode mode) => File.Open(PathOf(file), mode);

        public void Dispose() { IsDisposed = true; }
    }
}
