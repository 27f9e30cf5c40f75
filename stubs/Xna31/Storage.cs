// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Storage: one storage device, whose containers
// are real folders under the user's saved-games folder (Documents/SavedGames/<game>).
using System;
using System.IO;
using System.Reflection;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        /// <summary>
        /// The folder that holds the containers; tests point it at a temporary folder.
        /// </summary>
        internal static string Root = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify),
            "SavedGames", Assembly.GetEntryAssembly()?.GetName().Name ?? "Game");

        public bool IsConnected { get { return true; } }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(System.IO.Path.Combine(Root, titleName));
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        internal StorageContainer(string path)
        {
            Directory.CreateDirectory(path);
            Path = path;
        }

        public string Path { get; private set; }

        /// <summary>
        /// Files are written straight to disk, so there is nothing to commit.
        /// </summary>
        public void Dispose() { }
    }
}
