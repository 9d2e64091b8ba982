/*
 * Names three block states, stored as the integers 0, 1 and 2.
 */
using UnityEngine;

namespace Assets.Levels {
	public enum BlockState
	{
		Empty  = 0,
		Edge = 1,
		Taken  = 2
	}
}
