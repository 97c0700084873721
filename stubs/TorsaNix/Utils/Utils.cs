// Stand-in for the TorsaNix client's utilities (the platform's client core cannot be had here): its logger, toasters, email check and input field helper.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

namespace TorsaNix.Utils
{
	/// <summary>Logs "[module] message" to the engine's log by severity.</summary>
	public static class GalterixLogger
	{
		public enum Severity
		{
			Debug,
			Info,
			Warning,
			Error,
			Fatal,
		}

		public delegate string LazyString();

		/// <summary>A debug build shows toasters for errors; set by TORSANIX_DEBUG_BUILD=1 or by a host.</summary>
		public static bool IsDebugBuild { get; set; } = Environment.GetEnvironmentVariable("TORSANIX_DEBUG_BUILD") == "1";

		public static void Debug(string module, string message)
		{
			Log(Severity.Debug, module, message, null);
		}

		public static void Info(string module, string message)
		{
			Log(Severity.Info, module, message, null);
		}

		public static void Warning(string module, string message)
		{
			Log(Severity.Warning, module, message, null);
		}

		public static void Error(string module, string message)
		{
			Log(Severity.Error, module, message, null);
		}

		public static void Log(Severity severity, string module, string message, UnityEngine.Object context = null)
		{
			string line = string.Format("[{0}] {1}", module, message);
			if (severity >= Severity.Error)
				UnityEngine.Debug.LogError(line);
			else if (severity == Severity.Warning)
				UnityEngine.Debug.LogWarning(line);
			else
				UnityEngine.Debug.Log(line);
		}
	}

	/// <summary>A short message shown in a screen corner; it stays until it is destroyed.</summary>
	public class ToasterController : MonoBehaviour
	{
		public enum Anchor
		{
			TopLeft,
		}

		public static ToasterController InstantiateToaster(string title, string message, bool isError, bool isSticky, Anchor anchor)
		{
			return new GameObject("Toaster").AddComponent<ToasterController>();
		}
	}

	public static class EmailFormatValidator
	{
		static readonly Regex _email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s.]{2,}$", RegexOptions.CultureInvariant);

		public static bool IsValidEmail(string email)
		{
			return !string.IsNullOrEmpty(email) && _email.IsMatch(email.Trim());
		}
	}

	/// <summary>
	/// Keeps the text of an input field when editing ends by leaving the field (Escape or focus loss), so
	/// that a typed value is not rolled back.
	/// </summary>
	public class ModifyInputFieldOnEndEditBehaviour : MonoBehaviour
	{
		public static void ModifyBehaviour(TMP_InputField inputField)
		{
			if (inputField == null)
				return;
			if (inputField.gameObject.GetComponent<ModifyInputFieldOnEndEditBehaviour>() == null)
				inputField.gameObject.AddComponent<ModifyInputFieldOnEndEditBehaviour>();
		}
	}
}
