using System;
using System.IO;
using System.IO.MemoryMappedFiles;

namespace MelroFen.Common
{
    /// <summary>
    /// A small shared memory block known by name. It is mapped from a file of that name in the
    /// temp folder, so that other processes can read it (also under Mono, where named maps are
    /// process-local).
    /// </summary>
    public class MemMapFileWriter : IDisposable
    {
        private const int Capacity = 64;
        private MemoryMappedFile map;
        private MemoryMappedViewAccessor view;

        public MemMapFileWriter(string name)
        {
            FileStream fs = new FileStream(MemMapFileReader.GetPath(name), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            if (fs.Length < Capacity)
                fs.SetLength(Capacity);
            map = MemoryMappedFile.CreateFromFile(fs, null, Capacity, MemoryMappedFileAccess.ReadWrite, HandleInheritability.None, false);
            view = map.CreateViewAccessor();
        }

        public void Write<T>(T value) where T : struct
        {
            view.Write(0, ref value);
            view.Flush();
        }

        public void Dispose()
        {
            view.Dispose();
            map.Dispose();
        }
    }

    public class MemMapFileReader : IDisposable
    {
        private string path;

        public MemMapFileReader(string name)
        {
            path = GetPath(name);
        }

        internal static string GetPath(string name)
        {
            return Path.Combine(Path.GetTempPath(), name);
        }

        /// <summary>
        /// Returns the value last written, or default(T) when no writer has created the block.
        /// </summary>
        public T Read<T>() where T : struct
        {
            T value = default(T);
            if (!File.Exists(path))
                return value;
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (MemoryMappedFile map = MemoryMappedFile.CreateFromFile(fs, null, 0, MemoryMappedFileAccess.Read, HandleInheritability.None, false))
            using (MemoryMappedViewAccessor view = map.CreateViewAccessor(0, 0, MemoryMappedFileAccess.Read))
            {
                view.Read(0, out value);
            }
            return value;
        }

        public void Dispose()
        {
        }
    }
}
