/*
 * Compresses text to a gzip Base64 string and back. Zip encodes to UTF-8, gzips and
 * Base64-encodes. Unzip undoes those steps in reverse order, so it decodes only gzip data in
 * Base64 form.
 */
using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;

namespace MMONetworkFrame
{
	public class ZipString
	{
		public ZipString()
		{
		}
		
		public static string Zip(string oriString)
		{
			byte[] oriData = Encoding.UTF8.GetBytes(oriString);
			oriData = GZipCompress(oriData);
			return Convert.ToBase64String(oriData);
		}
		
		public static string Unzip(string zipString)
		{
			byte[] oriData = Convert.FromBase64String(zipString);
			byte[] unzipData = GZipUncompress(oriData);
			return Encoding.UTF8.GetString(unzipData);
		}

		public static byte[] GZipCompress(byte[] rawData)
		{	    
        	MemoryStream memStream = new MemoryStream();
        	GZipOutputStream gzipStream = new GZipOutputStream(memStream);
        	gzipStream.Write(rawData, 0, rawData.Length);
        	// Closing writes the gzip trailer, and ToArray still works after the MemoryStream is
        	// closed.
        	gzipStream.Close();
        	return memStream.ToArray();
		}
		
		public static byte[] GZipUncompress(byte[] byteArray)
		{
		    int length = 0;
			GZipInputStream gzi = new GZipInputStream(new MemoryStream(byteArray));
			MemoryStream re = new MemoryStream(65536);// 64K
			int bufferSize = 65536;
			byte[] data = new byte[ bufferSize ];
			// Reads 64K chunks until Read returns 0, so output of any size is collected.
			while ((length = gzi.Read(data, 0, data.Length)) != 0)
			{
			    re.Write(data, 0, length);
			}
		    byte []returnArray = re.ToArray();
		    return returnArray;
		}
	}
}
