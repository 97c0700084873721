using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Serialized save state. Fields marked NonSerialized are rebuilt after loading, not stored.
/// </summary>
[System.Serializable]
public class GameDataModel
{
    // Overall Defaults
    public int Round        = 1;

    // Threat Defaults
    public int TotalThreat;
    public int UnspentThreat;

    // Non-Serializable Game Data
    // Current Scenario Model
    [System.NonSerialized]
    public Scenario GameScenario;
    [System.NonSerialized]
    public ScenarioVariant GameVariant;

    // Gathered -> Listed -> Selected Investigators
    [System.NonSerialized]
    public List<InvestigatorModel> Investigators;

    // Enable Debug Investigators
    public bool IsSavedGame;
    public bool IsDebugGame;

    /// <summary>
    /// Stored ids and names stand in for the NonSerialized scenario, variant and investigator
    /// references.
    /// </summary>
    public int ScenarioId;
    public string VariantName;
    public string InvestigatorIds;

    /// <summary>
    /// The installed game client major.minor version used when this save data was created, if any.
    /// </summary>
    public string ClientVersion;
}
