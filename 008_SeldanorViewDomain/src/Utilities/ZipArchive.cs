/*
 * Opens an OPC package over the stream, replacing its content, and writes each file as a
 * compressed part. Disposing the archive closes the package.
 */
using System;
using System.IO;
using System.IO.Packaging;

namespace Seldanor.View.Domain.Utilities
{
    /// <summary>
    /// Writes files with their content types into a zip package on the given stream.
    /// </summary>
    public sealed class ZipArchive : IDisposable
    {
        private readonly Package package;

        public ZipArchive(Stream stream)
        {
            package = Package.Open(stream, FileMode.Create, FileAccess.ReadWrite);
        }

        public void AddFile(byte[] data, string contentType, string path)
        {
            // A relative path such as "/meta/BaseUnit/apk.xml" becomes the part's URI; adding the
            // same path twice makes CreatePart throw.
            var part = package.CreatePart(PackUriHelper.CreatePartUri(new Uri(path, UriKind.Relative)), contentType,
                CompressionOption.Normal);
            using (var partStream = part.GetStream())
            {
                partStream.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Closing the package writes the zip out to the stream.
        /// </summary>
        public void Dispose()
        {
            package.Close();
        }
    }
}
