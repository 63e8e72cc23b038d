using System.IO;

namespace OBMEVAN.Utils
{
    public static class SysFile
    {
        /// <summary>
        /// The bytes from the stream's position to its end. The stream is closed once it has been read.
        /// </summary>
        public static byte[] Read(FileStream stream)
        {
            using (stream)
            using (MemoryStream bytes = new MemoryStream())
            {
                stream.CopyTo(bytes);
                return bytes.ToArray();
            }
        }

        public static byte[] ReadFile(string path)
        {
            return File.ReadAllBytes(path);
        }
    }
}
