/*
 * Inspector data for a credits list: a localization key for its name and a scroll end value.
 */
using UnityEngine;

public class MoM_CreditList : MonoBehaviour
{
  public string CreditNameKey;
  public float ScrollEnd;
}
