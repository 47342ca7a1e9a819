/*
 * Builds a path in a base folder that does not yet name an existing directory or file, from a
 * prefix, a CRC32 of the current time to a ten-thousandth of a second, and a counter. Both methods
 * run the same steps and differ only in the existence check, and neither creates anything.
 */
using System;
using System.IO;

namespace vorpUpdater
{
    internal class FileHelper
    {
        public static string CreateUniqueDirectoryName(string basePath, string prefix, string fileExt = "")
        {
            // The empty check keeps Substring from reading index -1, and a base such as C:\Temp
            // becomes C:\Temp\.
            if (basePath != "" && basePath.Substring(basePath.Length - 1, 1) != "\\")
            {
                basePath += "\\";
            }

            // An extension given as exe becomes .exe, while an empty extension is left empty.
            if (fileExt != "" && fileExt.Substring(0, 1) != ".")
            {
                fileExt = "." + fileExt;
            }

            string tempStr = CRC32.CRC32OfString(DateTime.Now.ToString("yyyyMMddHHmmssffff"));
            string filePath = basePath + prefix + tempStr;
            int i = 0;
            string result;
            do
            {
                // The counter starts at 0, so the first try is base + prefix + crc + -0 + ext, and
                // each existing match moves on to -1, -2 and so on.
                result = filePath + "-" + i.ToString() + fileExt;
                i++;
            } while (Directory.Exists(result));

            return result;
        }

        public static string CreateUniqueFileName(string basePath, string prefix, string fileExt)
        {
            if (basePath != "" && basePath.Substring(basePath.Length - 1, 1) != "\\")
            {
                basePath += "\\";
            }

            if (fileExt != "" && fileExt.Substring(0, 1) != ".")
            {
                fileExt = "." + fileExt;
            }

            string tempStr = CRC32.CRC32OfString(DateTime.Now.ToString("yyyyMMddHHmmssffff"));
            string filePath = basePath + prefix + tempStr;
            int i = 0;
            string result;
            do
            {
                result = filePath + "-" + i.ToString() + fileExt;
                i++;
            } while (File.Exists(result));

            return result;
        }
    }
}
