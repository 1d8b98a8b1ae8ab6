// Stand-in for the application framework (Calnolin): the running product's name and version, whether it is a console
// program, and machine-wide locks.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Calnolin
{
    public class Product
    {
        private static readonly Lazy<Product> CurrentProduct = new Lazy<Product>(() => new Product(Assembly.GetEntryAssembly() ?? typeof(Product).Assembly));

        private Product(Assembly assembly)
        {
            Name = assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? assembly.GetName().Name;
            Version = assembly.GetName().Version;
            IsConsoleApplication = IsConsoleExecutable(assembly.Location);
        }

        public static Product Current => CurrentProduct.Value;

        public string Name { get; }

        public Version Version { get; }

        /// <summary>
        /// True when the product's program is built for the console subsystem (not a windowed program or a library).
        /// </summary>
        public bool IsConsoleApplication { get; }

        /// <summary>
        /// Takes the machine-wide lock of the name, waiting up to the timeout (Timeout.InfiniteTimeSpan: without
        /// limit); null when another holder keeps it. Disposing the result releases it. A named Mutex is not shared
        /// between processes under Mono, so the lock is a locked file in the temporary folder, which the system
        /// releases also when the process ends.
        /// </summary>
        public static IDisposable AcquireGlobalLock(string name, TimeSpan timeout)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException(nameof(name));

            var folder = Path.Combine(Path.GetTempPath(), "Calnolin.Locks");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, new string(name.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray()) + ".lock");

            var watch = Stopwatch.StartNew();
            while (true)
            {
                var stream = TryLock(path);
                if (stream != null)
                {
                    return stream;
                }

                var left = timeout - watch.Elapsed;
                if (timeout != Timeout.InfiniteTimeSpan && left <= TimeSpan.Zero)
                {
                    return null;
                }

                Thread.Sleep(timeout == Timeout.InfiniteTimeSpan || left > TimeSpan.FromMilliseconds(50) ? TimeSpan.FromMilliseconds(50) : left);
            }
        }

        private static FileStream TryLock(string path)
        {
            FileStream stream = null;
            try
            {
                // FileShare.None keeps out this process (and others on Windows); the byte lock keeps out other
                // processes under Mono.
                stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                stream.Lock(0, 1);
                return stream;
            }
            catch (IOException)
            {
                stream?.Dispose();
                return null;
            }
        }

        /// <summary>
        /// Reads the subsystem from the file's PE header: 3 is the console subsystem; libraries are not programs.
        /// </summary>
        private static bool IsConsoleExecutable(string path)
        {
            try
            {
                using (var reader = new BinaryReader(File.OpenRead(path)))
                {
                    reader.BaseStream.Position = 0x3C;
                    var header = reader.ReadInt32();
                    reader.BaseStream.Position = header + 4 + 18;
                    var characteristics = reader.ReadUInt16();
                    reader.BaseStream.Position = header + 4 + 20 + 68;
                    var subsystem = reader.ReadUInt16();

                    return (characteristics & 0x2000) == 0 && subsystem == 3;
                }
            }
            catch (Exception e) when (e is IOException || e is ArgumentException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
