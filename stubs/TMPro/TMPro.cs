// Stand-in for TextMeshPro's text, input field and dropdown (the library cannot be had here): the members the game calls, holding state.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField] protected string m_text = "";

		public virtual string text
		{
			get { return m_text; }
			set { m_text = value ?? ""; }
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	public class TMP_InputField : Selectable
	{
		public enum ContentType { Standard, Password }

		[SerializeField] protected string m_Text = "";
		[SerializeField] protected ContentType m_ContentType = ContentType.Standard;

		/// <summary>The text object that shows the value (masked for a password).</summary>
		public TMP_Text textComponent;

		/// <summary>The value, shown on the text object.</summary>
		public string text
		{
			get { return m_Text; }
			set { SetText(value); }
		}

		void SetText(string value)
		{
			value = value ?? "";
			if (m_Text == value) return;
			m_Text = value;
			ForceLabelUpdate();
		}

		public ContentType contentType
		{
			get { return m_ContentType; }
			set { m_ContentType = value; }
		}

		/// <summary>Shows the value on the text object again, as '*' for a password.</summary>
		public void ForceLabelUpdate()
		{
			if (textComponent == null) return;
			textComponent.text = m_ContentType == ContentType.Password ? new string('*', m_Text.Length) : m_Text;
		}
	}

	public class TMP_Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			[SerializeField] string m_Text;

			public OptionData() { }

			public string text { get { return m_Text; } set { m_Text = value; } }
		}

		[SerializeField] List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] int m_Value;

		/// <summary>Shows the chosen option's text.</summary>
		public TMP_Text captionText;

		public List<OptionData> options
		{
			get { return m_Options; }
			set { m_Options = value ?? new List<OptionData>(); RefreshShownValue(); }
		}

		/// <summary>The chosen option's index, kept within the options.</summary>
		public int value
		{
			get { return m_Value; }
			set { Set(value); }
		}

		void Set(int input)
		{
			m_Value = m_Options.Count > 0 ? Mathf.Clamp(input, 0, m_Options.Count - 1) : 0;
			RefreshShownValue();
		}

		public void RefreshShownValue()
		{
			if (captionText == null) return;
			captionText.text = (m_Value >= 0 && m_Value < m_Options.Count) ? (m_Options[m_Value].text ?? "") : "";
		}
	}
}
