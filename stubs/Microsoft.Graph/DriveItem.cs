// Remplaçant (stand-in) du SDK Microsoft Graph v4 : l'élément du drive, au JSON de Graph.
using System.Text.Json.Serialization;

namespace Microsoft.Graph
{
    public class DriveItem
    {
        public string? Id { get; set; }
        public string? Name { get; set; }
        public string? Description { get; set; }
        public FileObject? File { get; set; }
        public Folder? Folder { get; set; }
    }

    public class FileObject
    {
        public string? MimeType { get; set; }
    }

    public class Folder
    {
        public int? ChildCount { get; set; }
    }

    // une page de la réponse de Graph : value et @odata.nextLink
    internal class DriveItemCollection
    {
        public List<DriveItem>? Value { get; set; }

        [JsonPropertyName("@odata.nextLink")]
        public string? NextLink { get; set; }
    }
}
