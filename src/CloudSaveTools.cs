/*
 * Independent static helpers for cloud saves. They copy and compare collections, fingerprint files
 * on disk by their content or by their timestamped name, and record per-save file entries in a
 * slot list. The order-insensitive comparison works on deep copies, so it can remove matched items
 * without changing the caller's lists.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;
using System.Runtime.CompilerServices;
using TorsaNix.Network.AWS;
using FENVIBEX.Core.CloudSave;
using UnityEngine;
using FENVIBEX.Common;
using FENVIBEX.MoM;


public static class CloudSaveTools
{
	/// <summary>
	/// Round-trips obj through BinaryFormatter in memory, so every object in its graph must be
	/// serializable.
	/// </summary>
	public static T DeepClone<T>(this T obj)
	{
		using var ms = new MemoryStream();

		var formatter = new BinaryFormatter();
		formatter.Serialize(ms, obj);
		// Serializing leaves the position at the end, so the stream is rewound before reading it
		// back.
		ms.Position = 0;

		return (T)formatter.Deserialize(ms);
	}

	/// <summary>
	/// Compares the lists as multisets: each item removes one equal item from the other copy.
	/// Example: [a,a,b] against [a,b,b] fails on the second a. [a] against [a,b] gets through the
	/// loop but leaves b, so the result is false.
	/// </summary>
	public static bool EqualsIgnoringOrder<T>(this IList<T> collection, IList<T> toCompare)
	{
		if (collection == null)
		{
			return toCompare == null;
		}
		if (toCompare == null)
		{
			return collection == null;
		}

		var collectionCopy = collection.DeepClone();
		var toCompareCopy = toCompare.DeepClone();

		// Going backward keeps the indices valid while RemoveAt shrinks the copy.
		for (var i = collectionCopy.Count - 1; i >= 0; i--)
		{
			var item = collectionCopy[i];
			if (toCompareCopy.Contains(item))
			{
				toCompareCopy.Remove(item);
				collectionCopy.RemoveAt(i);
			}
			else
			{
				return false;
			}
		}

		return toCompareCopy.Count <= 0;
	}

	/// <summary>
	/// Reads at most 5000 characters and returns true once requiredConsecutiveNul NULs come in a
	/// row; any other character restarts the count. With a value of 1 or less, the first NUL gives
	/// true, and end of file gives false.
	/// </summary>
	public static bool IsFileBinary(string filePath, int requiredConsecutiveNul = 1)
	{
		var nulRead = 0;

		using (var sr = new StreamReader(filePath))
		{
			for (var i = 0; i < 5000; i++)
			{
				if (sr.EndOfStream)
				{
					return false;
				}

				var ch = (ushort)sr.Read();

				if (ch == 0)
				{
					nulRead++;
					if (nulRead < requiredConsecutiveNul)
					{
						continue;
					}

					return true;
				}
				nulRead = 0;
			}
		}

		return false;
	}

	/// <summary>
	/// The MD5 of the file's bytes, written as 32 lowercase hex digits without dashes.
	/// </summary>
	public static string GetFileChecksum(string filePath)
	{
		using var md5 = MD5.Create();
		using var stream = File.OpenRead(filePath);

		return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
	}

	public static string ForceForwardSlashes(this string str)
	{
		return str?.Replace('\\', '/');
	}

	public static string ToString(this AWSConfiguration AWSConfig)
	{
		return "IdentityId: " + AWSConfig.IdentityId +
		"\nCognitoToken: " + AWSConfig.CognitoToken +
		"\nIdentityPoolToken: " + AWSConfig.IdentityPoolId +
		"\nBucketName: " + AWSConfig.S3BucketName +
		"\nBucketRegion: " + AWSConfig.S3BucketRegionName +
		"\nIsS3ClientInit: " + AWSConfig.IsS3ClientInitialized;
	}

	/// <summary>
	/// Reuses the entry whose SlotGUID matches, or appends a new one, and records the file with a
	/// default DateTime.
	/// </summary>
	public static void AddCloudSlotData(this List<CloudSlotData> cloudSlotDatas, string saveGUID, string fileName, string formattedChecksum, int slotIndex = -2)
	{
		var fileCreationTime = new DateTime();

		var cloudSlotData = cloudSlotDatas.Find(x => x.SlotGUID == saveGUID);
		if (cloudSlotData == null)
		{
			cloudSlotData = new CloudSlotData(saveGUID);
			cloudSlotDatas.Add(cloudSlotData);
		}

		cloudSlotData.AddFileData(fileName, formattedChecksum, fileCreationTime);

		// -2 leaves LocalSlotIndex unchanged, while -1 or higher is stored.
		if (slotIndex > -2)
		{
			cloudSlotData.LocalSlotIndex = slotIndex;
		}
	}

	/// <summary>
	/// A missing file, or a name that doesn't match yyyy-MM-dd_HH-mm-ss exactly, is logged and
	/// returns default(DateTime).
	/// </summary>
	public static DateTime GetDateTimeFromFileName(string fileName)
	{
		if (!IOUtility.FileExists(fileName))
		{
			FENVIBEXDebug.LogErrorFormat("Cannot file file {0}", fileName);
			return new DateTime();
		}

		if (!DateTime.TryParseExact(Path.GetFileNameWithoutExtension(fileName), "yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var fileCreationTime))
		{
			FENVIBEXDebug.LogErrorFormat("Something went wrong while parsing datetime from the save file named: {0}", fileName);
			return new DateTime();
		}

		return fileCreationTime;
	}
}
