/*
 * Declares an empty BitMask class in the BitStrap namespace.
 */
using UnityEngine;


namespace BitStrap
{
	public class BitMask
	{
	}
}
