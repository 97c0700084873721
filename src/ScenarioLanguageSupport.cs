/*
 * Asset that pairs a scenario id with the text and audio language flags for that scenario.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Scenario Language Support")]
public class ScenarioLanguageSupport : ScriptableObject
{
  public int ScenarioId;
  public Scenario.LanguageSupport TextLanguagesSupported;
  public Scenario.LanguageSupport AudioLanguagesSupported;
}
