/*
 * Attachment metadata read from JSON, plus two computed properties: one takes an extension from
 * Name, the other joins it with Size into a display label.
 */
using System;
using Newtonsoft.Json;

namespace Velbedex.Core.Models
{
    public class AttachmentApiModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("size")]
        public int Size { get; set; }

        [JsonProperty("hash")]
        public string Hash { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("mime_type")]
        public string MimeType { get; set; }

        [JsonProperty("created")]
        public string Created { get; set; }

        public string FileType
        {
            get
            {
                // Takes the text after the last dot, so "report.final.pdf" gives "pdf". A name
                // with no dot gives an empty string, and a null Name throws.
                var parts = Name.Split('.');
                if (parts.Length > 1)
                    return parts[parts.Length - 1];
                return string.Empty;
            }
        }

        public string FileTypeAndSizeLabel
        {
            get
            {
                // Size is divided by whole powers of 1024 with integer division, so 1,572,864
                // bytes shows as "PDF - 1Mb" and 1,500 bytes as "PDF - 1Kb".
                if (Size >= 1073741824)
                    return $"{FileType.ToUpper()} - {Size / 1073741824}Gb";

                if (Size >= 1048576)
                    return $"{FileType.ToUpper()} - {Size / 1048576}Mb";

                if (Size >= 1024)
                    return $"{FileType.ToUpper()} - {Size / 1024}Kb";

                return $"{FileType.ToUpper()} - {Size}b";
            }
        }
    }
}
