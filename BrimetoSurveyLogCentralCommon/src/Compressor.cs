/*
 * Gzip-compresses a file into a sibling with ".gz" appended, and expands a ".gz" file back to the
 * same name without that extension in the same folder. Both methods signal failure by returning
 * null rather than throwing, and delete any partly written output file first. Compression holds
 * the whole source in memory in one buffer, while expansion streams through a 4096-byte buffer.
 */
using System;

using System.IO;
using System.IO.Compression;

namespace Brimeto.Survey.LogCentral.Common
{
    public class Compressor
    {
        /// <summary>
        /// For C:\logs\a.log the result is C:\logs\a.log.gz; File.Create overwrites an existing
        /// file of that name.
        /// </summary>
        public static string CompressFile(string path)
        {
            string compressedFilePath=path+".gz";
            FileStream sourceFile = null;
            FileStream destinationFile = null;
            // Get the stream of the source file.
            try
            {
                sourceFile = File.OpenRead(path);

                // Prepare the compressed file.
                destinationFile = File.Create(compressedFilePath);

                // Read the source file into a byte array.
                byte[] buffer = new byte[sourceFile.Length];
                sourceFile.Read(buffer, 0, buffer.Length);

                // Compress the file; dispose; close subsequent streams
                using (GZipStream output = new GZipStream(destinationFile,
                    CompressionMode.Compress))
                {
                    output.Write(buffer, 0, buffer.Length);
                }
                sourceFile.Close();
                // Disposing the GZipStream already wrote the gzip trailer and closed
                // destinationFile, so this second Close has no further effect.
                destinationFile.Close();

                return compressedFilePath;
            }
            catch (Exception)
            {
                if (sourceFile != null)
                {
                    sourceFile.Close();
                }
                if (destinationFile != null)
                {
                    destinationFile.Close();
                }
                // Removes the partial archive so a failed run leaves no truncated .gz behind.
                if (File.Exists(compressedFilePath))
                {
                    File.Delete(compressedFilePath);
                }
                return null;
            }
        }

        /// <summary>
        /// Any extension other than ".gz" returns null without creating a file; C:\logs\a.log.gz
        /// expands to C:\logs\a.log, overwriting it if present.
        /// </summary>
        public static string UncompressFile(string path)
        {
            string uncompressedFilePath = null;
            FileStream destinationFile = null;
            try
            {
                if (Path.GetExtension(path) == ".gz")
                {
                    string p = Path.GetDirectoryName(path);
                    string fileName = Path.GetFileNameWithoutExtension(path);
                    uncompressedFilePath = p + "\\" + fileName;

                    FileStream sourceFile = File.OpenRead(path);

                    // Prepare the uncompressed file.
                    destinationFile = File.Create(uncompressedFilePath);

                    // Uncompress the bytes
                    byte[] dBuffer = new byte[4096];
                    int bytesRead = 0;

                    using (GZipStream input = new GZipStream(sourceFile, CompressionMode.Decompress, false))
                    {
                        // Read returns 0 at the end of the data; that last pass writes nothing and
                        // ends the loop.
                        do {
                            bytesRead = input.Read(dBuffer, 0, dBuffer.Length);
                            destinationFile.Write(dBuffer, 0, bytesRead);
                        } while (bytesRead > 0);
                    }
                    sourceFile.Close();
                    destinationFile.Close();
                }
                return uncompressedFilePath;
            }
            catch (Exception)
            {
                if (destinationFile != null)
                {
                    destinationFile.Close();
                }
                // If the failure came before the path was set, it is still null, and
                // File.Exists(null) is false, so nothing is deleted.
                if (File.Exists(uncompressedFilePath))
                {
                    File.Delete(uncompressedFilePath);
                }
                return null;
            }
        }
    }
}
