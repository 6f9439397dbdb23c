// Stands in for Microsoft.Xna.Framework.Storage (XNA 3.1; no package serves it): the storage device
// is the folder named by FUNGAME_STORAGE (default: FunGame under the user's local data folder), a
// container is a sub-folder of it.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        string root = Environment.GetEnvironmentVariable("FUNGAME_STORAGE") ?? System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "FunGame");

        internal StorageDevice()
        {
            Directory.CreateDirectory(root);
        }

        /// <summary>False once the folder is gone, as when a device is pulled out.</summary>
        public bool IsConnected { get { return Directory.Exists(root); } }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(Directory.CreateDirectory(System.IO.Path.Combine(root, titleName)).FullName);
        }
    }

    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        /// <summary>Files are written straight to the folder, so there is nothing to commit.</summary>
        public void Dispose() { }
    }
}
