/*
 * Claims a named mutex derived from the application's base directory, so one process per install
 * directory owns it. Callers check HasOwnership and dispose to release.
 */
using System.Security.Cryptography;
using System.Text;

namespace Shared.Common
{
    public sealed class SingleInstanceLock : IDisposable
    {
        private readonly Mutex _mutex;

        public bool HasOwnership { get; }

        private SingleInstanceLock(string name)
        {
            // Because initial ownership is requested, only the process that creates the mutex owns
            // it; later ones open it without ownership.
            _mutex = new Mutex(true, name, out bool createdNew);
            HasOwnership = createdNew;
        }

        public static SingleInstanceLock CreateForAppDirectory()
        {
            var hash = ComputeHash(AppDomain.CurrentDomain.BaseDirectory);
            // The Global\ prefix makes the name visible across Windows sessions. Hex SHA-256
            // avoids backslashes from the path in the name.
            var name = OperatingSystem.IsWindows() ? "Global\\" + hash : hash;

            return new SingleInstanceLock(name);
        }

        public void Dispose()
        {
            // Releasing a mutex this thread does not own throws, hence the check.
            if (HasOwnership)
                _mutex.ReleaseMutex();

            _mutex.Dispose();
        }

        private static string ComputeHash(string input)
        {
            using var sha = SHA256.Create();
            var bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(input));
            return Convert.ToHexString(bytes);
        }
    }
}
