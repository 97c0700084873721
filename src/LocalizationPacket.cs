using UnityEngine;

/// <summary>
/// A localization packet based on a localization key
/// </summary>
[System.Serializable]
public class LocalizationPacket
{

	/// <summary>
	/// Given to all localization packets that do not have a localized string for it defined in their collection
	/// </summary>
	public static readonly LocalizationPacket DefaultPacket = new LocalizationPacket()
	{
		Key = "TODO",
	};

	/// <summary>
	/// Key the packet uses for localization
	/// </summary>
	public string Key;

	/// <summary>
	/// LocalizationPacket Constructor, default.
	/// </summary>
	public LocalizationPacket()
	{
		// Equals and GetHashCode below treat packets with equal keys as equal.
		this.Key = null;
	}

	/// <summary>
	/// LocalizationPacket Constructor.
	/// </summary>  
	public LocalizationPacket(string key)
	{
		this.Key = key;
	}

	#region Operator Overrides

	public override bool Equals(object obj)
	{
		var packet = obj as LocalizationPacket;
		return packet != null && this.Key == packet.Key;
	}

	public override int GetHashCode()
	{
		// A null key falls back to reference hashing, while Equals still treats two null-key
		// packets as equal.
		if (Key == null)
			return base.GetHashCode();

		return Key.GetHashCode();
	}

	public override string ToString()
	{
		return string.Format("[LocalizationPacket]: Key: {0}", Key);
	}

	#endregion
}
