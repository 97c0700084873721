/*
 * Keeps one shared database and a components manager that is created alongside it. Once a non-null
 * database has been stored, later Initialize calls change nothing. A first call with null leaves
 * IsInitialized false but still creates a manager, and a later call then replaces both.
 */
using FENVIBEX.MoM;
using System.Runtime.CompilerServices;
using UnityEngine;

public class MoMDBManager
{
  private const string kDatabasePath = "Database/Database";
  private static MoMDatabase _db;
  private static AvailableComponentsManager _collectionManager;

  public static bool IsInitialized => (Object) MoMDBManager._db != (Object) null;

  public static void Initialize(MoMDatabase db)
  {
    if ((Object) MoMDBManager._db != (Object) null)
      return;
    MoMDBManager._db = db;
    MoMDBManager._collectionManager = new AvailableComponentsManager();
  }

  public static MoMDatabase DB => MoMDBManager._db;

  public static AvailableComponentsManager CollectionManager => MoMDBManager._collectionManager;
}
