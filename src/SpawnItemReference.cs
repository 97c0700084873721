/*
 * Holds a state name, item model and item filter set in the inspector.
 */
using UnityEngine;

public class SpawnItemReference : MonoBehaviour
{
	public string FSMStateName;

	public ItemModel ItemModelRef;

	public FENVIBEX.MoM.ItemFilter ItemFilterRef;

}
