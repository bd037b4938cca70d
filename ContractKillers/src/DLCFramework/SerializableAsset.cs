/*
 * Copies a marketplace Asset into plain public fields, storing its download URIs as absolute-URI
 * strings, and turns those strings back into Uri objects on request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Phone.Marketplace;

namespace DLCFramework
{
    public class SerializableAsset
    {
        public int AssetId;
        public int Quantity;
        public List<string> DownloadUrls_AsStrings;

        public SerializableAsset()
        {
        }

        public SerializableAsset(Asset asset)
        {
            AssetId = asset.AssetId;
            Quantity = asset.Quantity;
            DownloadUrls_AsStrings = asset.DownloadUrls != null ? asset.DownloadUrls.Select(uri => uri.AbsoluteUri).ToList() : null;
        }

        public List<Uri> GetDownloadUrls_AsListOfUris()
        {
            // DownloadUrls_AsStrings must be non-null here. It stays null when the source asset
            // had no URLs, and Select throws on null.
            return DownloadUrls_AsStrings.Select(uriString => new Uri(uriString)).ToList();
        }

        public override string ToString()
        {
            return Utility.ToStringHelper(this);
        }
    }
}
