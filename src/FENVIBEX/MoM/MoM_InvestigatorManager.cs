/*
 * Keeps a static list of investigator models and a matching list of random-selection weights, and
 * returns investigators either by id or at random. SetInvestigators must run first: it stores the
 * list, gives every entry an equal weight and sets the player count. A random pick can be uniform,
 * or weighted toward balance; a weighted pick moves most of the chosen entry's weight to the
 * others, so the same investigator becomes less likely next time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class MoM_InvestigatorManager
    {
        public static List<InvestigatorModel> Investigators;

        private static List<float> RandomSelectionWeights;
        
        public static void SetInvestigators(List<InvestigatorModel> models)
        {
            if (models == null || models.Count == 0)
            {
                DebugBehaviour.LogError("No investigators provided");
            }

            // The caller's list is stored by reference, so later changes to it are seen here, but
            // the weight list keeps the count it had at this call.
            Investigators = models;
            RandomSelectionWeights = new List<float>(models.Count);
            // Equal weights that sum to 1: with 4 investigators each starts at 0.25.
            float weight = 1f / (float)models.Count;
            for (int i = 0; i < models.Count; i++)
            {
                RandomSelectionWeights.Add(weight);
            }

            GameData.PlayerCount = models.Count;
        }

        public static InvestigatorModel GetInvestigator(int investigatorId)
        {
            // Linear search that returns the first model with a matching Id, or null when none
            // matches.
            for (int i = 0; i < Investigators.Count; i++)
            {
                if (Investigators[i].Id == investigatorId)
                {
                    return Investigators[i];
                }
            }

            return null;
        }

        public static InvestigatorModel GetRandomInvestigator(bool isWeightedTowardBalance)
        {
            if (Investigators != null)
            {
                InvestigatorModel result = null;
                if (isWeightedTowardBalance)
                {
                    int randomWeightedIndex = FENVIBEXTools.GetRandomWeightedIndex(RandomSelectionWeights);
                    // An index outside the investigator list falls back to a uniform pick and
                    // leaves the weights unchanged.
                    if (randomWeightedIndex < 0 || randomWeightedIndex >= Investigators.Count)
                    {
                        result = FENVIBEXTools.GetRandomElement(Investigators);
                    }
                    else
                    {
                        result = Investigators[randomWeightedIndex];
                        // The chosen entry loses 84% of its weight, shared equally among the rest,
                        // so the total stays the same. With 4 entries at 0.25 and index 1 picked:
                        // 0.21 is taken and 0.07 goes to each other entry, leaving 0.32, 0.04,
                        // 0.32, 0.32.
                        float weightTaken = RandomSelectionWeights[randomWeightedIndex] * 0.84f;
                        float weightShare = weightTaken / (float)(RandomSelectionWeights.Count - 1);
                        for (int i = 0; i < RandomSelectionWeights.Count; i++)
                        {
                            if (i == randomWeightedIndex)
                            {
                                RandomSelectionWeights[i] -= weightTaken;
                            }
                            else
                            {
                                RandomSelectionWeights[i] += weightShare;
                            }
                        }
                    }
                }
                else
                {
                    result = FENVIBEXTools.GetRandomElement(Investigators);
                }

                return result;
            }

            // Returns null when no investigator list has been set.
            return null;
        }
    }
}
