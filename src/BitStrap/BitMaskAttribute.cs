/*
 * Field attribute for Unity property drawers that records the enum type given to its constructor.
 */
using UnityEngine;

using System;

namespace BitStrap
{
	[AttributeUsage( AttributeTargets.Field )]
	public class BitMaskAttribute : PropertyAttribute
	{
		public Type EnumType;
		
		public BitMaskAttribute( Type enumType )
		{
			EnumType = enumType;
		}
	}
}
