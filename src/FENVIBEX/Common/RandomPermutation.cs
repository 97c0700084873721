using UnityEngine;

namespace FENVIBEX.Common
{
	public class RandomPermutation
	{
		private int[] _tokens;
		private int _current;

		/// <summary>
		/// Produces each value from 0 to size-1 exactly once, in random order, before a new order
		/// is drawn.
		/// </summary>
		public RandomPermutation(int size)
		{
			_tokens = new int[size];
			Randomize();
		}

		public int GetNextNumber()
		{
			// handles all values occurring once
			if (_current >= _tokens.Length)
			{
				// When every value has been returned, a fresh permutation is built so values
				// repeat only between rounds.
				_tokens = new int[_tokens.Length];
				Randomize();
			}

			return _tokens[_current++];
		}

		private void Randomize()
		{
			for (int i = 0; i < _tokens.Length; i++)
			{
				// An inside-out shuffle: v falls in [0, i], and at i = 0 it is 0, so the first
				// slot is set to 0.
				var v = UnityEngine.Random.Range(0, i + 1);

				if (v != i)
				{
					_tokens[i] = _tokens[v];
				}

				_tokens[v] = i;
			}

			_current = 0;
		}
	}
}
