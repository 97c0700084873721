/*
 * An empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;

namespace FENVIBEX.MoM
{
	public class MoM_MonsterSelectedView : MonoBehaviour
	{
	}
}
