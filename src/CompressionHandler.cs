using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Unpacks a bare LZMA file: 5 decoder property bytes, the unpacked length as an Int64 in machine
/// byte order (-1 when unknown), then the compressed data.
/// </summary>
public static class CompressionHandler
{
	/// <summary>
	/// Creates or overwrites outFile. When the data cannot be unpacked the error is logged and no
	/// outFile is left behind, so the caller keeps the archive for the next try.
	/// </summary>
	public static void DecompressFileLZMA(string inFile, string outFile)
	{
		FileStream input = null;
		FileStream output = null;

		try
		{
			input = new FileStream(inFile, FileMode.Open, FileAccess.Read);
			output = new FileStream(outFile, FileMode.Create);

			byte[] properties = new byte[5];
			input.Read(properties, 0, 5);

			byte[] fileLengthBytes = new byte[8];
			input.Read(fileLengthBytes, 0, 8);
			long fileLength = BitConverter.ToInt64(fileLengthBytes, 0);

			SevenZip.Compression.LZMA.Decoder coder = new SevenZip.Compression.LZMA.Decoder();
			coder.SetDecoderProperties(properties);
			coder.Code(input, output, input.Length - input.Position, fileLength, null);

			output.Flush();
		}
		catch(Exception e)
		{
			Debug.LogError("CompressionHandler: could not unpack " + inFile + ": " + e.Message);

			if(output != null)
			{
				output.Close();
				output = null;
				File.Delete(outFile);
			}
		}
		finally
		{
			if(output != null)
			{
				output.Close();
			}

			if(input != null)
			{
				input.Close();
			}
		}
	}
}
