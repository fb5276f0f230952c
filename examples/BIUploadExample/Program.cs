// Example caller: BIUploadExample.exe TRACK_ID SERIAL_NUMBER UAP_FOLDER DESKTOP_FOLDER
// Registers its product with the desktop folder, then uploads the record files of every registered product
// and of the two folders.
using BusinessIntelligence.Collection;
using BusinessIntelligenceTransfer;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BIUploadExample
{
    class Program
    {
        static async Task Main(string[] args)
        {
            // Fewer than four arguments throws IndexOutOfRangeException here, before anything is
            // registered or sent.
            string trackId = args[0];
            string serialNumber = args[1];
            string uapFolder = args[2];
            string desktopFolder = args[3];

            // These values go into the shared Context, and the manager below is created from that
            // Context. A new random GUID is made on every run.
            BusinessIntelligenceUploader.Context.Init(trackId, Guid.NewGuid().ToString(), serialNumber, "Example-Model",
                (int)BITrackingProductTypes.PRODUCT_TYPE_NOTEBOOK, new DateTime(2024, 1, 1));

            // Writing under HKLM needs administrator rights. The test for GetAllTrackIdAndPath
            // shows that a key under BIConfig with "trackid" and "folder" values is listed by
            // track id. Because this key is written before the manager is created, the listing
            // below can include this product.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\BRIVERIA\BIConfig\BIUploadExample"))
            {
                key.SetValue("folder", desktopFolder);
                key.SetValue("trackid", trackId);
            }

            using (BIUploadManager manager = BusinessIntelligenceUploader.Context.CreateBIUploadManager())
            {
                foreach (KeyValuePair<string, string> product in manager.GetAllTrackIdAndPath())
                {
                    Console.WriteLine("Product " + product.Key + ": " + product.Value);
                }
                // Each send returns a BIUploadStatus, which is printed as its enum name. The
                // registered products are sent first, then the two folders under the Context's
                // track id.
                Console.WriteLine("SendBIAllReportAsync: " + await manager.SendBIAllReportAsync());
                Console.WriteLine("SendBIReportAsync: " + await manager.SendBIReportAsync(uapFolder, desktopFolder));
            }
        }
    }
}
