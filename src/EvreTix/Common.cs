/*
 * Static helpers for random file names, folder creation and lenient integer parsing.
 */
using System;
using System.IO;
using System.Web;
namespace EvreTix.Common
{
    public static class DataSecurity
    {
        private static readonly Random random = new Random();
        public static string MakeFileRndName()
        {
            // Random is not thread-safe, so concurrent requests share the single instance only
            // under this lock.
            lock (random)
            {
                // The result is 17 timestamp digits followed by four digits from 1000 to 9999.
                return DateTime.Now.ToString("yyyyMMddHHmmssfff") + random.Next(1000, 10000);
            }
        }
    }
    public static class FileSystemObject
    {
        public static string CreateFileFolder(string folder, HttpContext context)
        {
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
    public static class DataConverter
    {
        public static int CLng(string input)
        {
            int value;
            // Null or unparseable input leaves value at 0, so callers get 0 instead of an
            // exception.
            int.TryParse(input, out value);
            return value;
        }
    }
}
