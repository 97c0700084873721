/*
 * Empty asset type whose instances act as identities, referenced by MythosEventModel.Type and by
 * Scenario's list of event types.
 */
using System;
using UnityEngine;

[Serializable]
public class MythosEventTypeModel : ScriptableObject
{
}
