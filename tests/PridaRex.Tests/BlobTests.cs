/*
 * A test that uploads bytes through BlobStorageService.UploadBlob to the storage emulator and
 * reads them back with the account from Settings.StorageConnection. For three names it checks that
 * the returned address is the container URI, then "/biblioteca/", then a GUID and the name's
 * lower-case extension. It also checks that the downloaded bytes match and that the content type
 * follows the extension. It then uploads the same bytes under the same name twice and checks that
 * each upload makes its own blob.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Azure.Storage;
using Microsoft.Azure.Storage.Blob;
using PridaRex.Entities;
using PridaRex.Models;
using Xunit;

namespace PridaRex.Tests
{
    /// <summary>Uploads to the storage emulator (azurite on 127.0.0.1:10000, started by test.sh).</summary>
    public class BlobTests : PruebaApp
    {
        [Fact]
        public void SubirArchivoGuardaSusBytesYTipoEnBiblioteca()
        {
            // The container exists once its account owner creates it.
            var cuenta = CloudStorageAccount.Parse(Settings.StorageConnection);
            var contenedor = cuenta.CreateCloudBlobClient().GetContainerReference(Settings.StorageContainer);
            contenedor.CreateIfNotExistsAsync().Wait();
            var bytes = new byte[70000];
            // Seed 6 gives the same 70000 bytes on every run, so a mismatch at the download check
            // is repeatable.
            new Random(6).NextBytes(bytes);

            // The third case has no extension: the blob name is a bare GUID, and a null type
            // stands for the application/octet-stream fallback checked at the download.
            foreach (var (nombre, extension, tipo) in new[] { ("informe.pdf", ".pdf", "application/pdf"), ("foto.PNG", ".png", "image/png"), ("LEEME", "", null) })
            {
                var direccion = BlobStorageService.UploadBlob(bytes, nombre).Result;
                Assert.StartsWith(contenedor.Uri.AbsoluteUri + "/biblioteca/", direccion);
                // This cuts off the prefix, leaving for example "<guid>.pdf"; dropping
                // extension.Length characters (4 for ".pdf", none for "LEEME") must leave text
                // that parses as a GUID.
                var guid = direccion.Substring(contenedor.Uri.AbsoluteUri.Length + "/biblioteca/".Length);
                Assert.True(Guid.TryParse(guid.Substring(0, guid.Length - extension.Length), out _), direccion);
                Assert.EndsWith(extension, direccion);

                var blob = new CloudBlockBlob(new Uri(direccion), cuenta.Credentials);
                var bajado = new MemoryStream();
                blob.DownloadToStreamAsync(bajado).Wait();
                Assert.Equal(bytes, bajado.ToArray());
                Assert.Equal(tipo ?? "application/octet-stream", blob.Properties.ContentType);
            }

            var otroBytes = new byte[] { 1, 2, 3 };
            var primera = BlobStorageService.UploadBlob(otroBytes, "lista.pdf").Result;
            var segunda = BlobStorageService.UploadBlob(otroBytes, "lista.pdf").Result;
            // Equal names and bytes still give different addresses, so a second upload never
            // overwrites the first, and both blobs exist afterwards.
            Assert.NotEqual(primera, segunda);
            Assert.All(new[] { primera, segunda }, d => Assert.True(new CloudBlockBlob(new Uri(d), cuenta.Credentials).ExistsAsync().Result));
        }
    }
}
