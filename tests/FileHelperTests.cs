/*
 * Checks the CRC-32 helper against the standard check value, and checks that a unique directory
 * name steps past a folder that already exists.
 */
using System.IO;
using Xunit;

namespace vorpUpdater.Tests
{
    public class FileHelperTests
    {
        [Fact]
        public void Crc32OfStringGivesTheCheckValue()
        {
            Assert.Equal("CBF43926", CRC32.CRC32OfString("123456789"));
        }

        [Fact]
        public void UniqueDirectoryNameSkipsAnExistingFolder()
        {
            string first, second;
            // Retries until both names agree apart from their last two characters, so the
            // assertion compares names built from the same stem.
            do
            {
                first = FileHelper.CreateUniqueDirectoryName(Path.GetTempPath(), "test-");
                Directory.CreateDirectory(first);
                second = FileHelper.CreateUniqueDirectoryName(Path.GetTempPath(), "test-");
                Directory.Delete(first);
            } while (first.Remove(first.Length - 2) != second.Remove(second.Length - 2));
            // The second name must be the first with its final character replaced by 1.
            Assert.Equal(first.Remove(first.Length - 1) + "1", second);
        }
    }
}
