/*
 * Finds unpacked asset bundles named "<name>_bundle.unity3d" for each name listed in the "Victims"
 * VictimMetaData resource, looking first in persistentDataPath and then in streamingAssetsPath,
 * and records name-to-path pairs in one static dictionary. Because each add is guarded by
 * ContainsKey and the persistent folder is scanned first, a bundle there wins over one in
 * streaming assets. At Start, each name with no unpacked bundle in either folder has its
 * "<name>_bundle.7z" archive copied into persistentDataPath if needed, LZMA-decompressed beside
 * it, and deleted once the output exists. The metadata instance is loaded lazily into a static
 * field shared with other callers.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using System.Collections.Generic;

public class DecompressionHandler : MonoBehaviour
{
	/// <summary>
	/// Static and only added to here, so entries found by any call persist across scenes, and
	/// GetVictimsLoadDict hands out this same live dictionary.
	/// </summary>
	private static Dictionary<string, string> VictimLoadPaths = new Dictionary<string, string>();

	/// <summary>
	/// One decompression job: fileName is the archive read, toPath the file written.
	/// </summary>
	public struct ArchiveEntry
	{
		public string fileName;
		public string toPath;
		public string entryName;
	}
			
	public static void Decompress(string fromPath, string toPath, string entryName)
	{
		CompressionHandler.DecompressFileLZMA(fromPath, toPath);
	}
	
	public static void DecompressStructArray(ref ArchiveEntry[] entries)
	{
		for(int i = 0; i < entries.Length; ++i)
		{
			Decompress(entries[i].fileName, entries[i].toPath, entries[i].entryName);
		}
	}

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	private static string GetDocumentsPath()
	{
		return Application.persistentDataPath + Path.DirectorySeparatorChar;
	}
	
	private static string GetBundlePath()
	{
		return Application.streamingAssetsPath + Path.DirectorySeparatorChar;
	}

	/// <summary>
	/// A missing file is skipped, so names after it are still recorded when their files exist.
	/// </summary>
	private static void CheckDocumentsForVictims(string[] names)
	{
		int i;
		string fileName;

		for(i = 0; i < names.Length; ++i)
		{
			// For name "Foo" this is <persistentDataPath>/Foo_bundle.unity3d.
			fileName = string.Format("{0}{1}{2}", GetDocumentsPath(), names[i], "_bundle.unity3d");

			if(!File.Exists(fileName))
			{
				continue;
			}

			if(!VictimLoadPaths.ContainsKey(names[i]))
			{
				VictimLoadPaths.Add(names[i], fileName);
			}
		}
	}

	/// <summary>
	/// Records a streaming-assets path for every unmapped name whose unpacked bundle is there.
	/// </summary>
	private static void CheckBundleForVictims(string[] names)
	{
		for(int i = 0; i < names.Length; ++i)
		{
			string fileName = string.Format("{0}{1}{2}", GetBundlePath(), names[i], "_bundle.unity3d");

			if(File.Exists(fileName) && !VictimLoadPaths.ContainsKey(names[i]))
			{
				VictimLoadPaths.Add(names[i], fileName);
			}
		}
	}

	public static Dictionary<string, string> GetVictimsLoadDict()
	{
		if(VictimMetaData.vmdInstance == null)
		{
			VictimMetaData.vmdInstance = Resources.Load<VictimMetaData>("Victims");
		}
		
		if(VictimMetaData.vmdInstance == null)
		{
			Debug.Log("Unable to load Victim Meta Data");
			// Callers get null, not an empty dictionary, when the metadata resource cannot be
			// loaded.
			return null;
		}
		
		string[] victimNames = VictimMetaData.vmdInstance.victimNames;
		
		CheckDocumentsForVictims(victimNames);

		// Streaming assets are scanned only when the persistent folder gave no entries at all, so
		// when it yields some, this call does not look for the rest there.
		if(VictimLoadPaths == null || VictimLoadPaths.Count == 0)
		{
			CheckBundleForVictims(victimNames);
		}

		return VictimLoadPaths;
	}
	
	private void Start()
	{
		// systemMemorySize is in megabytes; below 384 flags the device as low-memory for
		// RoomsHandler.
		if(SystemInfo.systemMemorySize < 384)
		{
			RoomsHandler.isLowMemoryDevice = true;
		}

		if(VictimMetaData.vmdInstance == null)
		{
			VictimMetaData.vmdInstance = Resources.Load<VictimMetaData>("Victims");
		}
		
		if(VictimMetaData.vmdInstance == null)
		{
			Debug.Log("Unable to load Victim Meta Data");
			return;
		}

		string[] victimNames = VictimMetaData.vmdInstance.victimNames;
		
		CheckDocumentsForVictims(victimNames);
		
		// Fewer entries than names means some bundles are missing; duplicate names in the list
		// also keep the count below the length.
		if(VictimLoadPaths.Count < victimNames.Length)
		{
			CheckBundleForVictims(victimNames);

			if(VictimLoadPaths.Count < victimNames.Length)
			{			
				List<string> filesToDecompress = new List<string>(3);
				
				for(int i = 0; i < victimNames.Length; ++i)
				{
                    string docfileName = string.Format("{0}{1}{2}", GetDocumentsPath(), victimNames[i], "_bundle.unity3d");
                    string bundleFileName = string.Format("{0}{1}{2}", GetBundlePath(), victimNames[i], "_bundle.unity3d");

					// Only names with neither unpacked file are queued, as bare archive names that
					// DecompressOldStyle resolves against both folders.
					if(!File.Exists(docfileName) && !File.Exists(bundleFileName))
				    {
					    string fileName = string.Format("{0}{1}", victimNames[i], "_bundle.7z");
					    filesToDecompress.Add(fileName);
				    }
				}
			
				DecompressOldStyle(filesToDecompress.ToArray());
			}
		}
	}
	
	private void DecompressNativeArray(string[] fileNames)
	{
		// Each job writes to <persistentDataPath>/<archive name without extension>.unity3d, so
		// "Foo_bundle.7z" becomes Foo_bundle.unity3d.
		ArchiveEntry[] entries = new ArchiveEntry[fileNames.Length];

		for(int i = 0; i < entries.Length; ++i)
		{
			string entryName = Path.GetFileNameWithoutExtension(fileNames[i]);
			entryName += ".unity3d";
			
			string toPath = Application.persistentDataPath;
			toPath += Path.DirectorySeparatorChar;
			toPath += entryName;
			
			entries[i].entryName = entryName;
			entries[i].fileName = fileNames[i];
			entries[i].toPath = toPath;
		}
		
		DecompressStructArray(ref entries);
	}
	
	private void DecompressThisCSharp(string assetPath)
	{
		string fileName = Path.GetFileNameWithoutExtension(assetPath);
		fileName += ".unity3d";
		
		string filePath = Application.persistentDataPath;
		filePath += Path.DirectorySeparatorChar;
		filePath += fileName;
		
		CompressionHandler.DecompressFileLZMA(assetPath, filePath);
	}
	
	private void DecompressThisObjectiveC(string assetPath)
	{
		string fileName = Path.GetFileNameWithoutExtension(assetPath);
		fileName += ".unity3d";
		
		string filePath = Application.persistentDataPath;
		filePath += Path.DirectorySeparatorChar;
		filePath += fileName;

		Decompress(assetPath, filePath, fileName);
	}
	
	private System.Collections.IEnumerator DecompressThisDelayed(string assetPath)
	{
		string fileName = Path.GetFileNameWithoutExtension(assetPath);
		fileName += ".unity3d";
		
		string filePath = Application.persistentDataPath;
		filePath += Path.DirectorySeparatorChar;
		filePath += fileName;
		
		// Waits for the frame-spread decode to finish before this coroutine ends.
		yield return StartCoroutine(DecompressFileLZMADelayed(assetPath, filePath));
	}

	public System.Collections.IEnumerator DecompressFileLZMADelayed(string inFile, string outFile)
	{
		SevenZip.Compression.LZMA.Decoder coder = new SevenZip.Compression.LZMA.Decoder();

		// The input must start with 5 decoder-property bytes and then an 8-byte uncompressed
		// length, read in that order before the compressed data.
		FileStream input = new FileStream(inFile, FileMode.Open);
		FileStream output = new FileStream(outFile, FileMode.Create);
		
		// Read the decoder properties
		byte[] properties = new byte[5];
		input.Read(properties, 0, 5);
		
		// Read in the decompress file size.
		byte[] fileLengthBytes = new byte[8];
		input.Read(fileLengthBytes, 0, 8);
		// BitConverter uses the platform's byte order, so the stored length must be written in
		// that order.
		long fileLength = BitConverter.ToInt64(fileLengthBytes, 0);
		
		// Decompress the file.
		coder.SetDecoderProperties(properties);
		yield return StartCoroutine(coder.CodeDelayed(input, output, input.Length, fileLength, null, 32768));
		
		output.Flush();
		output.Close();
		input.Close();
	}

	private void DecompressOldStyle(string[] filesToDecompress)
	{
		for(int i = 0; i < filesToDecompress.Length; ++i)
		{
			string docFileName = string.Format("{0}{1}", GetDocumentsPath(), filesToDecompress[i]);
            string bundleFileName = string.Format("{0}{1}", GetBundlePath(), filesToDecompress[i]);

			if(!File.Exists(docFileName))
			{
				// Copies the archive from streaming assets only when persistent data lacks it;
				// File.Copy throws if the streaming-assets file is missing too.
				File.Copy(bundleFileName, docFileName);
			}

			if(File.Exists(docFileName))
			{
				DecompressThisCSharp(docFileName);

				// For "<persistentDataPath>/Foo_bundle.7z" this gives ".../Foo_bundle.unity3d",
				// the path DecompressThisCSharp writes, so the archive is deleted only once its
				// output exists.
				string decompressedName = docFileName.Replace(".7z", ".unity3d");

				if(File.Exists(decompressedName))
				{
					File.Delete(docFileName);
				}
			}
		}
	}
}
