using System.Collections.Generic;
using UnityEngine;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// The message log's scrolling list: holds the messages of the shown turn, one label per
	/// message under the list, made from the row prefab when one is set.
	/// </summary>
	public class InfiniteListPopulator : MonoBehaviour
	{
		[SerializeField]
		private GameObject _rowPrefab;

		private readonly List<LogMessage> _messages = new List<LogMessage>();
		private readonly List<GameObject> _rows = new List<GameObject>();

		public void LoadMessages(List<LogMessage> messages)
		{
			ClearRows();
			_messages.Clear();
			if (messages != null)
			{
				_messages.AddRange(messages);
			}
			if (_rowPrefab == null)
			{
				return;
			}
			for (int i = 0; i < _messages.Count; ++i)
			{
				GameObject row = NGUITools.AddChild(gameObject, _rowPrefab);
				row.name = "Row_" + i;
				UILabel label = row.GetComponentInChildren<UILabel>();
				if (label != null)
				{
					label.text = _messages[i].Message;
				}
				_rows.Add(row);
			}
		}

		public void Close()
		{
			ClearRows();
			_messages.Clear();
		}

		private void ClearRows()
		{
			foreach (GameObject row in _rows)
			{
				if (row != null)
				{
					Destroy(row);
				}
			}
			_rows.Clear();
		}
	}
}
