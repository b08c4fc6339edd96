/*
 * Decodes a native-ad payload held in a byte array into a DeemaResponseModel. fromByteArray has
 * UtilitiesDM split the buffer into parts and reads the version and JS tracker as UTF-8 text. It
 * hands the links part to LinkParser and the assets part to AssetsDM. LinkParser reads a URL
 * followed by any number of click trackers, each prefixed by a four-byte big-endian length.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Deema
{

    public class DeemaResponseModel
    {

        public DeemaResponseModel()
        {

}
        public string Version { get; set; }

        public Links Links = new Links();
        public string Jstracker { get; set; }
        public AssetsDM AssetsDM { get; set; }

        public string[] Imptrackers { get; set; }

        public static DeemaResponseModel fromByteArray(byte[] d)
        {


            DeemaResponseModel deemaResponse = new DeemaResponseModel();

            // The list must hold at least four entries, in the order version, links, JS tracker,
            // assets, or the indexing below throws.
            List<byte[]> resultArray = UtilitiesDM.parseToByteArray(d);

            string Version = Encoding.UTF8.GetString(resultArray[0]);
            Links Links =LinkParser.Parse(resultArray[1]);
            string Jstracker = Encoding.UTF8.GetString(resultArray[2]);

            AssetsDM AssetsDM = Deema.AssetsDM.fromByteArray(resultArray[3]);

            List<string> imptrackersList = new List<string>();


            deemaResponse.AssetsDM = AssetsDM;
            deemaResponse.Imptrackers = imptrackersList.ToArray();
            deemaResponse.Jstracker = Jstracker;
            deemaResponse.Links = Links;
            deemaResponse.Version = Version;


            return deemaResponse;
        }
    }

    public class Links
    {

    public Links()
    {
    }
        public string Url { get; set; }
        public string[] Clicktrackers { get; set; }

    }

}

public static class LinkParser
{
    public static Deema.Links Parse(byte[] parseByte)
    {
        Deema.Links Links = new Deema.Links();
        var Clicktrackers = new List<string>();
        if (parseByte == null || parseByte.Length < 4)
            throw new ArgumentException("Links payload is too short.", nameof(parseByte));
        var UrlByte = new byte[4];
        Array.Copy(parseByte, UrlByte, 4);
        // Reversing the four bytes before BitConverter makes the prefix read as big-endian on
        // little-endian devices; for example, 00 00 00 05 yields length 5.
        Array.Reverse(UrlByte);
        int size = BitConverter.ToInt32(UrlByte, 0);
        // Negative lengths and lengths that run past the buffer raise ArgumentException instead of
        // causing an out-of-range copy.
        if (size < 0 || size > parseByte.Length - 4)
            throw new ArgumentException("Url length exceeds links payload.", nameof(parseByte));
        var UrlByteArray = new byte[size];
        Array.Copy(parseByte, 4, UrlByteArray, 0, size);
        string Url = Encoding.UTF8.GetString(UrlByteArray);
        int offset = 4 + size;

        // Trace for 00 00 00 03 'a' 'b' 'c' 00 00 00 01 'x': Url becomes "abc", then offset moves
        // from 7 to 12, which equals the length, so the loop ends with one tracker "x". A payload
        // holding only the URL yields an empty tracker array.
        while (offset < parseByte.Length)
        {
            if (parseByte.Length - offset < 4)
                throw new ArgumentException("Click tracker length prefix is truncated.", nameof(parseByte));
            var parsSize = new byte[4];
            Array.Copy(parseByte, offset, parsSize, 0, 4);
            Array.Reverse(parsSize);
            int parsSizeInt = BitConverter.ToInt32(parsSize, 0);
            if (parsSizeInt < 0 || parsSizeInt > parseByte.Length - offset - 4)
                throw new ArgumentException("Click tracker length exceeds links payload.", nameof(parseByte));

            var data = new byte[parsSizeInt];
            Array.Copy(parseByte, offset + 4, data, 0, parsSizeInt);
            string str = Encoding.UTF8.GetString(data);
            Clicktrackers.Add(str);
            offset = offset + 4 + parsSizeInt;
        }

        Links.Url = Url;
        Links.Clicktrackers = Clicktrackers.ToArray();

        return Links;

    }

}
