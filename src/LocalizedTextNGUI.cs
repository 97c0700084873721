using UnityEngine;

[RequireComponent(typeof(UILabel))]
[AddComponentMenu("FENVIBEX/Localization/LocalizedTextNGUI")]
public class LocalizedTextNGUI : MonoBehaviour
{

	private bool _initialized;
	private UILabel _label;
	private UILocalize _localizeScript;
	public bool LocalizeOnStart = false;

	private string _key;
	/// <summary>
	/// Selects how many stored args UpdateLocalization() reapplies; args are kept as strings.
	/// </summary>
	private int _argCount;
	private string _arg0;
	private string _arg1;
	private string _arg2;

	#region Mono

	private void Awake()
	{
		// Runs in Awake so LocalizeOnStart converts the authored text before other scripts set it.
		Initialize();
	}

	#endregion

	#region Public

	/// <summary>
	/// Reapply the stored key and arguments to the label's text
	/// </summary>  
	public void UpdateLocalization()
	{
		if (_initialized)
		{
			Initialize();
		}
		// Only a key set earlier can be reapplied; after an invalid packet the old key is still
		// stored.
		if (_key != null)
		{
			switch (_argCount)
			{
				case 0:
					_label.text = Localization.Get(_key);
					break;
				case 1:
					_label.text = string.Format(Localization.Get(_key), _arg0);
					break;
				case 2:
					_label.text = string.Format(Localization.Get(_key), _arg0, _arg1);
					break;
				case 3:
					_label.text = string.Format(Localization.Get(_key), _arg0, _arg1, _arg2);
					break;
			}
			_label.UpdateAnchors();
		}
	}

	/// <summary>
	/// Given a LocalizationPacket reset the label's text to a new localized string
	/// </summary>  
	public void UpdateLocalization(LocalizationPacket localization)
	{
		if (!_initialized)
		{
			Initialize();
		}
		if (!IsValidLocalization(localization))
		{
			// An invalid packet blanks the label but keeps the previous key and args.
			_label.text = null;
		}
		else
		{
			_key = localization.Key;
			_arg0 = null;
			_arg1 = null;
			_arg2 = null;
			_argCount = 0;
			_label.text = Localization.Get(localization.Key);
		}		
		_label.UpdateAnchors();
	}

	/// <summary>
	/// Given a LocalizationPacket reset the label's text to a new localized string
	/// </summary>  
	public void UpdateLocalization(LocalizationPacket localization, object arg0)
	{
		if (!_initialized)
		{
			Initialize();
		}
		if (!IsValidLocalization(localization))
		{
			_label.text = null;
		}
		else
		{
			_key = localization.Key;
			_arg0 = arg0 != null ? arg0.ToString () : null;
			_arg1 = null;
			_arg2 = null;
			_argCount = 1;
			_label.text = string.Format(Localization.Get(localization.Key), arg0);
		}
		_label.UpdateAnchors();
	}

	/// <summary>
	/// Given a LocalizationPacket reset the label's text to a new localized string
	/// </summary>  
	public void UpdateLocalization(LocalizationPacket localization, object arg0, object arg1)
	{
		if (!_initialized)
		{
			Initialize();
		}
		if (!IsValidLocalization(localization))
		{
			_label.text = null;
		}
		else
		{
			_key = localization.Key;
			_arg0 = arg0 != null ? arg0.ToString () : null;
			_arg1 = arg1 !=  null ? arg1.ToString () : null;
			_arg2 = null;
			_argCount = 2;
			_label.text = string.Format(Localization.Get(localization.Key), arg0, arg1);
		}
		_label.UpdateAnchors();
	}

	/// <summary>
	/// Given a LocalizationPacket reset the label's text to a new localized string
	/// </summary>  
	public void UpdateLocalization(LocalizationPacket localization, object arg0, object arg1, object arg2)
	{
		if (!_initialized)
		{
			Initialize();
		}
		if (!IsValidLocalization(localization))
		{
			_label.text = null;
		}
		else
		{
			_key = localization.Key;
			_arg0 = arg0 != null ? arg0.ToString () : null;
			_arg1 = arg1 != null ? arg1.ToString () : null;
			_arg2 = arg2 != null ? arg2.ToString () : null;
			_argCount = 3;
			_label.text = string.Format(Localization.Get(localization.Key), arg0, arg1, arg2);
		}
		_label.UpdateAnchors();
	}

	/// <summary>
	/// Given a LocalizationPacket reset the label's text to a new localized string
	/// </summary>  
	public void UpdateLocalization(FENVIBEX.MoM.MoM_LocalizationPacket localization)
	{
		if (localization == null)
		{
			return;
		}
	   
		if (!_initialized)
		{
			Initialize();
		}
		if (string.IsNullOrEmpty(localization.Key))
		{
			_label.text = null;
		}
		else
		{
			_key = localization.Key;
			_arg0 = null;
			_arg1 = null;
			_arg2 = null;
			_argCount = 0;
			// Uses the packet's own LocalizedValue rather than looking the key up again.
			_label.text = localization.LocalizedValue;
		}

		_label.UpdateAnchors();
	}

	#endregion (Public)

	private bool IsValidLocalization(LocalizationPacket localization)
	{
		if (localization == null)
		{
			return false;
		}
		return !string.IsNullOrEmpty(localization.Key);
	}

	#region Private

	private void Initialize()
	{
		if (_initialized)
		{
			return;
		}

		_label = GetComponent<UILabel>();
		// With LocalizeOnStart the label's authored text is treated as the key.
		if (_label != null && LocalizeOnStart)
		{
			_key = _label.text;
			_label.text = Localization.Get(_label.text);
		}
		// Set even when no UILabel was found, so later calls use a null _label.
		_initialized = true;
	}

	#endregion
}
