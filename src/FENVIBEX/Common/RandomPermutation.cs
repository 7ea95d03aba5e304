/*
 * Returns the numbers 0 to size-1 in shuffled order, one per call, and reshuffles once all have
 * been handed out.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
	public class RandomPermutation
	{
		private int[] _tokens;
		private int _current;

		public RandomPermutation(int size)
		{
			_tokens = new int[size];
			Randomize();
		}

		public int GetNextNumber()
		{
			// randomize again
			if (_current >= _tokens.Length)
			{
				_tokens = new int[_tokens.Length];
				Randomize();
			}

			return _tokens[_current++];
		}

		private void Randomize()
		{
			for (int i = 0; i < _tokens.Length; ++i)
			{
				// This is an inside-out shuffle. Random.Range excludes its upper bound, so each i
				// lands in a slot from 0 to i, and that slot's old value moves to i.
				int random = Random.Range(0, i + 1);
				if (random != i)
				{
					_tokens[i] = _tokens[random];
				}

				_tokens[random] = i;
			}
			_current = 0;
		}
	}
}
