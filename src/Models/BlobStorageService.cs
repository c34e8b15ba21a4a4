/*
 * Uploads a byte array to an Azure blob container and returns the new blob's absolute URI. The
 * account, client and container reference are built once from Settings when the class is first
 * used, and every call shares them. Each upload gets a fresh GUID name under "biblioteca/" and
 * keeps the lower-cased extension of the caller's file name.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Azure.Storage;
using Microsoft.Azure.Storage.Blob;
using PridaRex.Entities;
using Xamarin.Forms;

namespace PridaRex.Models
{
    public class BlobStorageService
    {
        private static readonly CloudStorageAccount cloudStorageAccount = CloudStorageAccount.Parse(Settings.StorageConnection);
        private static readonly CloudBlobClient blobClient = cloudStorageAccount.CreateCloudBlobClient();
        private static readonly CloudBlobContainer blobContainer = blobClient.GetContainerReference(Settings.StorageContainer);

        public static async Task<string> UploadBlob(byte[] file, string filename)
        {
            MemoryStream ms = new MemoryStream(file);

            if (blobContainer != null)
            {
                // Path.GetExtension keeps the leading dot, so "Photo.JPG" yields ".jpg" and the
                // blob is named "biblioteca/<guid>.jpg"; a name with no extension gives an empty
                // suffix.
                var extension = Path.GetExtension(filename).ToLower();

                string fileName = $"biblioteca/{Guid.NewGuid()}{extension}";
                CloudBlockBlob blob = blobContainer.GetBlockBlobReference(fileName);

                // Only the listed extensions set a content type here; any other extension is
                // uploaded without one being set.
                switch (extension)
                {
                    case ".xml": ms.Position = 0; blob.Properties.ContentType = "application/xml"; break;
                    case ".pdf": ms.Position = 0; blob.Properties.ContentType = "application/pdf"; break;
                    case ".png": ms.Position = 0; blob.Properties.ContentType = "image/png"; break;
                    case ".svg": ms.Position = 0; blob.Properties.ContentType = "image/svg+xml"; break;
                    case ".jpg": ms.Position = 0; blob.Properties.ContentType = "image/jpg"; break;
                    case ".jpeg": ms.Position = 0; blob.Properties.ContentType = "image/jpeg"; break;
                    case ".mp3": ms.Position = 0; blob.Properties.ContentType = "audio/mpeg"; break;
                    case ".mp4": ms.Position = 0; blob.Properties.ContentType = "video/mp4"; break;
                }

                await blob.UploadFromStreamAsync(ms);
                return blob.Uri.AbsoluteUri;
            }
            else
                return string.Empty;
        }
    }
}
