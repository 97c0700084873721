using System;
using System.Linq;
using UnityEngine;
using HutongGames.PlayMaker;

namespace FENVIBEX.Common
{
	/// <summary>
	/// 	Serializes the state and variables of a PlayMaker FSM
	/// </summary>
	public class FsmSerializer : SerializerBase
	{
		/// <summary>
		/// A save entry lines up with a component by array index, so the order of the components on
		/// the object must stay the same between saving and loading.
		/// </summary>
		private PlayMakerFSM[] _allFsms;
		private SavedFsm[] _cachedFsms;
		


		/// <summary>
		/// Called when this instance is being loaded
		/// </summary>
		private void Awake()
		{
			_allFsms = GetComponents<PlayMakerFSM>();
		}


		private void Start()
        {
			// The full path is set in Start rather than Awake, and registration is skipped if this
			// instance is already registered.
			_fullNamePath = FENVIBEXTools.GetFullName(gameObject);

			if (!GameSerializer.IsRegistered(this))
			{
				GameSerializer.RegisterFsm(this);
			}
		}


		public override void Unregister()
		{
			GameSerializer.UnregisterFsm(this);
		}


		/// <summary>
		/// Starts any FSMs which were explicitly not started during the awake or start processes
		/// If the FSM is still in the default (not disabled) state this function will do nothing
		/// Really only exists to enable the "enable disable" trick for this particular FSM.
		/// </summary>
		public void StartFSMs()
		{
			if (_allFsms == null || _allFsms.Length == 0)
			{
				return;
			}

			for (int i = 0; i < _allFsms.Length; i++)
			{
				// An FSM is started only if its cached entry records an active state index of 0 or
				// more; -1 means the saved machine had no active state.
				if (_allFsms[i] != null && _allFsms[i].Fsm != null && _cachedFsms != null && (i >= 0 && i < _cachedFsms.Length) && _cachedFsms[i].ActiveStateIndex >= 0)
				{
					_allFsms[i].Fsm.Start();
				}
			}
		}

        public PlayMakerFSM GetPlayMakerFsm(string name)
        {
            if (_allFsms != null && !String.IsNullOrEmpty(name))
            {
                for (int i = 0; i < _allFsms.Length; i++)
                {
                    if (_allFsms[i] != null && _allFsms[i].FsmName == name)
                    {
                        return _allFsms[i];
                    }
                }
            }

            return null;
        }

		/// <summary>
		/// Loads the specified FSMs' run time state.
		/// </summary>
		/// <param name="serializedFsms">Saved FSMs.</param>
		public void Load(SavedFsm[] serializedFsms)
		{
			// There is perhaps a better way to determine if the cache is set but this works fine
			if (_cachedFsms == null)
			{
				// The first load builds the cache from the current FSMs, so each slot lines up
				// with _allFsms by index.
				_cachedFsms = Save(); // Just maps the FSM
			}

			for (int fsmIdx = 0; fsmIdx < serializedFsms.Length; fsmIdx++)
			{
				// Skip any null FSM sets
				if (serializedFsms[fsmIdx] == null)
				{
					continue;
				}

				SavedFsm serializedFsm = serializedFsms[fsmIdx];

				// Special check for some "invisible" FSM wrappers
				// If the FSM doesn't have a name use the index to figure out what it wrote
				bool isWrapperFsm = false;
				
				// A save entry without a name is matched by its position in the save array instead
				// of by name.
				if (String.IsNullOrEmpty(serializedFsm.Name))
				{
					isWrapperFsm = true;
				}

                // Find the actual FSM - name based or using the index


				
				PlayMakerFSM loadingFSM = null;
				SavedFsm cachedSaveFSM = null;

				if (!isWrapperFsm)
				{
					loadingFSM = GetPlayMakerFsm(serializedFsm.Name);
					cachedSaveFSM = GetCachedFsm(serializedFsm.Name);
				}
				else
				{
					loadingFSM = (fsmIdx >= 0 && fsmIdx < _allFsms.Length) ? _allFsms[fsmIdx] : null;
					cachedSaveFSM = (fsmIdx >= 0 && fsmIdx < _cachedFsms.Length) ? _cachedFsms[fsmIdx] : null;
				}

                if (loadingFSM == null)
				{
					PrintLoadError("Unable to find FSM: " + serializedFsm.Name);
					continue;
				}

                if (cachedSaveFSM == null)
                {
					PrintLoadError("Unable to find cached FSM: " + serializedFsm.Name);
					continue;
				}


				// Cache in the current (loaded) state and vars
				cachedSaveFSM.Name = serializedFsm.Name;
				cachedSaveFSM.ActiveStateName = serializedFsm.ActiveStateName;
				cachedSaveFSM.ActiveStateIndex = serializedFsm.ActiveStateIndex;

				// Fire up the state machine so the variables are available for editting
				LoadActiveState(loadingFSM, serializedFsm.ActiveStateName);


				int boolVarsCount = (serializedFsm.BoolVars != null) ? serializedFsm.BoolVars.Length : 0;
				int actualBoolVarsCount = loadingFSM.Fsm.Variables.BoolVariables != null ? loadingFSM.Fsm.Variables.BoolVariables.Length : 0;

				// A mismatch only logs a warning; each saved variable is still looked up by name,
				// and names not found are skipped.
				if (actualBoolVarsCount != boolVarsCount)
				{
					PrintLoadWarning(String.Format("Bool Variable counts do not match. Current: {0}, Save: {1}", actualBoolVarsCount, boolVarsCount));
				}


				// When the live FSM has no bools, all saved bools are skipped without a warning
				// for each one.
				if (actualBoolVarsCount > 0)
				{
					FsmBool foundBool = null;
					for (int i = 0; i < boolVarsCount; i++)
					{
						foundBool = loadingFSM.Fsm.Variables.FindFsmBool(serializedFsm.BoolVars[i].Name);

						if (foundBool != null)
						{
							foundBool.Value = serializedFsm.BoolVars[i].Value;
							cachedSaveFSM.UpdateBool(serializedFsm.BoolVars[i].Name, serializedFsm.BoolVars[i].Value);
						}
						else
						{
							PrintLoadWarning("Unable to find bool variable: " + serializedFsm.BoolVars[i].Name);
						}
					}
				}


				int intVarsCount = (serializedFsm.IntVars != null) ? serializedFsm.IntVars.Length : 0; ;
				int actualIntVarsCount = loadingFSM.Fsm.Variables.IntVariables != null ? loadingFSM.Fsm.Variables.IntVariables.Length : 0;

				if (actualIntVarsCount != intVarsCount)
				{
					PrintLoadWarning(String.Format("Int Variable counts do not match. Current: {0}, Saved: {1}", actualIntVarsCount, intVarsCount));
				}

				if (actualIntVarsCount > 0)
				{
					FsmInt foundInt = null;
					for (int i = 0; i < intVarsCount; i++)
					{
						foundInt = loadingFSM.Fsm.Variables.FindFsmInt(serializedFsm.IntVars[i].Name);

						if (foundInt != null)
						{
							foundInt.Value = serializedFsm.IntVars[i].Value;
							cachedSaveFSM.UpdateInt(serializedFsm.IntVars[i].Name, serializedFsm.IntVars[i].Value);
						}
						else
						{
							PrintLoadWarning("Unable to find int variable: " + serializedFsm.IntVars[i].Name);
						}
					}
				}


				int stringVarsCount = (serializedFsm.StringVars != null) ? serializedFsm.StringVars.Length : 0;
				int actualStringVarsCount = loadingFSM.Fsm.Variables.StringVariables != null ? loadingFSM.Fsm.Variables.StringVariables.Length : 0;

				if (actualStringVarsCount != stringVarsCount)
				{
					PrintLoadWarning(String.Format("String Variable counts do not match. Current: {0}, Saved: {1}", actualStringVarsCount, stringVarsCount));
				}

				if (actualStringVarsCount > 0)
				{
					FsmString foundString = null;
					for (int i = 0; i < stringVarsCount; i++)
					{
						foundString = loadingFSM.Fsm.Variables.FindFsmString(serializedFsm.StringVars[i].Name);

						if (foundString != null)
						{
							foundString.Value = serializedFsm.StringVars[i].Value;
							cachedSaveFSM.UpdateString(serializedFsm.StringVars[i].Name, serializedFsm.StringVars[i].Value);
						}
						else
						{
							PrintLoadWarning("Unable to find string variable: " + serializedFsm.StringVars[i].Name);
						}
					}
				}
			}
		}


		/// <summary>
		/// Saves the FSMs.
		/// </summary>
		public SavedFsm[] Save()
		{
			// Ensure that FSM is set
			if (_allFsms == null)
			{
				PrintSaveError("No FSMs detected");
				return null;
			}


			// We could technically "try" again when called, but for M.O.M. we don't want them created dynamically (?)
			// could be mitigated by just calling SAveState when the serialized FSM instance is Awake/Start-ed
			if (_cachedFsms == null)
			{
				// Created once with the component count; the same array is returned and updated in
				// place on every call.
				_cachedFsms = new SavedFsm[_allFsms.Length];
			}


			// Loop through all FSMs and fill out the cache table
			// Remember to maintain index even if FSM is null (might be good to fire errors here for debugging sake)
			for (int i = 0; i < _cachedFsms.Length; i++)
			{
				// Null components leave their slot unchanged, so indices still match _allFsms.
				PlayMakerFSM fsm = _allFsms[i];

				if (fsm != null)
				{
					_cachedFsms[i] = SerializeFsm(fsm, _cachedFsms[i]);
				}
			}

			return _cachedFsms;
		}


		/// <summary>
		/// Serializes the FSM (copies properties of manager and all its variables into a table)
		/// </summary>
		/// <param name="fsm">System.</param>
		public static SavedFsm SerializeFsm(PlayMakerFSM fsm, SavedFsm toUpdate)
		{
			if (fsm != null)
			{
				SavedFsm serializedFsm = (toUpdate != null) ? toUpdate : new SavedFsm();
				serializedFsm.Name = fsm.Fsm.Name;
				
				// Hafta keep the index synchronized, as some of the FSMs are set to start state only
				// Need those states later when forcing the state to start only "using" FSMs..
				if (serializedFsm.ActiveStateName != fsm.ActiveStateName)
				{
					serializedFsm.ActiveStateName = fsm.ActiveStateName;
					serializedFsm.ActiveStateIndex = Array.IndexOf(fsm.FsmStates, fsm.Fsm.ActiveState);
				}


				int boolCount = (fsm.FsmVariables.BoolVariables != null ? fsm.FsmVariables.BoolVariables.Length : 0);
				int intCount = (fsm.FsmVariables.IntVariables != null ? fsm.FsmVariables.IntVariables.Length : 0);
				int stringCount = (fsm.FsmVariables.StringVariables != null ? fsm.FsmVariables.StringVariables.Length : 0);
				int aVarIdx = 0;

				if (boolCount > 0)
				{
					if (serializedFsm.BoolVars == null)
					{
						// Arrays are sized on first use only; if an FSM later has more variables
						// than this size, the indexing below would go out of range.
						serializedFsm.BoolVars = new SavedFsmBool[boolCount];
					}

					for (aVarIdx = 0; aVarIdx < boolCount; aVarIdx++)
					{
						if (serializedFsm.BoolVars[aVarIdx] == null)
						{
							serializedFsm.BoolVars[aVarIdx] = new SavedFsmBool(fsm.FsmVariables.BoolVariables[aVarIdx].Name, fsm.FsmVariables.BoolVariables[aVarIdx].Value);
						}
						else
						{
							// An existing entry is updated by name, not by its position.
							serializedFsm.UpdateBool(fsm.FsmVariables.BoolVariables[aVarIdx].Name, fsm.FsmVariables.BoolVariables[aVarIdx].Value);
						}
					}
				}


				if (intCount > 0)
				{
					if (serializedFsm.IntVars == null)
					{
						serializedFsm.IntVars = new SavedFsmInt[intCount];
					}

					for (aVarIdx = 0; aVarIdx < intCount; aVarIdx++)
					{
						if (serializedFsm.IntVars[aVarIdx] == null)
						{
							serializedFsm.IntVars[aVarIdx] = new SavedFsmInt(fsm.FsmVariables.IntVariables[aVarIdx].Name, fsm.FsmVariables.IntVariables[aVarIdx].Value);
						}
						else
						{
							serializedFsm.UpdateInt(fsm.FsmVariables.IntVariables[aVarIdx].Name, fsm.FsmVariables.IntVariables[aVarIdx].Value);
						}
					}
				}


				if (stringCount > 0)
				{
					if (serializedFsm.StringVars == null)
					{
						serializedFsm.StringVars = new SavedFsmString[stringCount];
					}

					for (aVarIdx = 0; aVarIdx < stringCount; aVarIdx++)
					{
						if (serializedFsm.StringVars[aVarIdx] == null)
						{
							serializedFsm.StringVars[aVarIdx] = new SavedFsmString(fsm.FsmVariables.StringVariables[aVarIdx].Name, fsm.FsmVariables.StringVariables[aVarIdx].Value);
						}
						else
						{
							serializedFsm.UpdateString(fsm.FsmVariables.StringVariables[aVarIdx].Name, fsm.FsmVariables.StringVariables[aVarIdx].Value);
						}
					}
				}
			
				return serializedFsm;
			}

			return null;
		}

		public static SavedFsm SerializeFsm(PlayMakerFSM fsm)
		{
			return SerializeFsm(fsm, null);
		}


		/// <summary>
		/// Gets index of FSM.
		/// </summary>
		/// <returns>The FSM.</returns>
		/// <param name="fsmComponent">Fsm component.</param>
		public int IndexOfFSM(PlayMakerFSM fsmComponent)
		{
			if (fsmComponent == null)
			{
				return -1;
			}

			if (_allFsms == null)
			{
				return -1;
			}

			return Array.IndexOf(_allFsms, fsmComponent);
		}

		/// <summary>
		/// Loads the active state of the specified FSM.
		/// </summary>
		/// <param name="fsmComponent">Fsm component.</param>
		/// <param name="activeStateName">State name.</param>
		private void LoadActiveState(PlayMakerFSM fsmComponent, string activeStateName)
		{
			if (fsmComponent == null)
			{
				return;
			}

			// Stop comes before setting StartState so the machine starts again in the saved state.
			fsmComponent.Fsm.Stop(); // not effective if not started..

			if (String.IsNullOrEmpty(activeStateName))
			{
				return;
			}

			FsmState foundState = fsmComponent.FsmStates.FirstOrDefault(state => state.Name == activeStateName);

			if (foundState == null)
			{
				PrintLoadError("Unable to find state: " + activeStateName);
				return;  // Unable to find state
			}

			// Only the start state is set here; the machine runs when it is next started, for
			// example through StartFSMs.
			fsmComponent.Fsm.StartState = activeStateName;
		}

		/// <summary>
		/// Gets the cached FSM with the specified name
		/// </summary>
		/// <returns>The fsm.</returns>
		/// <param name="name">Name.</param>
		private SavedFsm GetCachedFsm(string name)
		{
			if (_cachedFsms != null)
			{
				for (int i = 0; i < _cachedFsms.Length; i++)
				{
					// Returns the first cache entry with a matching name, so FSMs that share a
					// name resolve to the first one.
					if (_cachedFsms[i] != null && _cachedFsms[i].Name == name)
					{
						return _cachedFsms[i];
					}
				}
			}


			return null;
		}


		/// <summary>
		/// Actions the should be skipped on reload.
		/// </summary>
		/// <returns><c>true</c>, if should be skipped on reload was actioned, <c>false</c> otherwise.</returns>
		/// <param name="action">Action.</param>
		private static bool IsNonSaveableAction(FsmStateAction action)
		{
			return (action is MoM.Actions.DisplayMessage) || (action is MoM.Actions.DisplayMessageAndReveal) || (action is MoM.Actions.ShowMenuMessage);
		}
	}
}
