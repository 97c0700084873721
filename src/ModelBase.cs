/*
 * Base asset for database models that exposes a serialized integer Id as read-only.
 */
using System;
using UnityEngine;

[Serializable]
public class ModelBase : ScriptableObject
{
  [SerializeField]
  protected int _id;

  public int Id => this._id;
}
