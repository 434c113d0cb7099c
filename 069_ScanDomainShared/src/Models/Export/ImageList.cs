/*
 * Wraps a list of ImageInfo that starts empty, so images can be added directly.
 */
using System.Collections.Generic;

namespace Scan.Domain.Shared.Models.Export;

public class ImageList
{
    public ImageList()
    {
        Images = new List<ImageInfo>();
    }

    public List<ImageInfo> Images { get; set; }
}
