/*
 * Decodes a bundle of title, description and image from length-prefixed binary records.
 * AssetsDM.fromByteArray splits the outer buffer with UtilitiesDM.parseToByteArray and passes the
 * first three records to the matching parsers. Each parser splits its own record again into
 * fields: a UTF-8 id and text for the title and description, and an id, raw picture bytes, width
 * and height for the image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Deema
{
    public class AssetsDM
    {
        public TitelDM titel = new TitelDM();
        public DescriptionDM description = new DescriptionDM();
        public ImageDM image = new ImageDM();
#pragma warning restore 1591

        public static AssetsDM fromByteArray(byte[] d)
        {
            List<byte[]> subAssets = UtilitiesDM.parseToByteArray(d);
            AssetsDM as_ = new AssetsDM();
            // Fewer than three records throws from the list indexer; any records after the third
            // are ignored.
            as_.titel = TitelDM.parseFromByteArray(subAssets[0]);
            as_.description = DescriptionDM.parseFromByteArray(subAssets[1]);
            as_.image = ImageDM.parseFromByteArray(subAssets[2]);
            return as_;
        }
    }

    public class TitelDM
    {
        public string Id { get; set; }
        public string Text { get; set; }
#pragma warning restore 1591

        public static TitelDM parseFromByteArray(byte[] data)
        {
            TitelDM tit = new TitelDM();
            List<byte[]> assetsArray = UtilitiesDM.parseToByteArray(data);
            // Field 0 is the id and field 1 the text; any further fields are not read.
            string tId = System.Text.Encoding.UTF8.GetString(assetsArray[0]);
            string tText = System.Text.Encoding.UTF8.GetString(assetsArray[1]);
            tit.Id = tId;
            tit.Text = tText;
            return tit;
        }
    }

    public class DescriptionDM
    {
        public string Id { get; set; }
        public string Text { get; set; }
#pragma warning restore 1591
        public static DescriptionDM parseFromByteArray(byte[] data)
        {
            DescriptionDM desc = new DescriptionDM();
            List<byte[]> assetsArray = UtilitiesDM.parseToByteArray(data);
            string dsId = System.Text.Encoding.UTF8.GetString(assetsArray[0]);
            string dsText = System.Text.Encoding.UTF8.GetString(assetsArray[1]);
            desc.Id = dsId;
            desc.Text = dsText;
            return desc;
        }
    }

    public class ImageDM
    {
        public string Id { get; set; }
        public byte[] Picture { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
#pragma warning restore 1591

        public static ImageDM parseFromByteArray(byte[] data)
        {
            ImageDM imd = new ImageDM();
            List<byte[]> assetsArray = UtilitiesDM.parseToByteArray(data);
            string iId = System.Text.Encoding.UTF8.GetString(assetsArray[0]);
            byte[] iPic = assetsArray[1];
            // Width and height arrive big-endian. Reversing them before BitConverter.ToInt32 reads
            // them correctly on little-endian hosts: 00 00 01 40 becomes 40 01 00 00, which reads
            // as 320. The reversal changes the parsed arrays in place, and each field is expected
            // to hold at least four bytes.
            Array.Reverse(assetsArray[2]);
            Array.Reverse(assetsArray[3]);
            int iWidth = BitConverter.ToInt32(assetsArray[2], 0);
            int iHeight = BitConverter.ToInt32(assetsArray[3], 0);
            imd.Height = iHeight;
            imd.Width = iWidth;
            imd.Picture = iPic;
            imd.Id = iId;
            return imd;
        }
    }
}
