// Stand-in for PlayMaker's components and assets (the library cannot be had here): PlayMakerFSM runs its Fsm each frame; templates and globals hold data.
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

/// <summary>
/// The component that owns and runs an Fsm: it starts in its start state on Start, updates each
/// frame, and is listed for broadcast events while enabled.
/// </summary>
public class PlayMakerFSM : MonoBehaviour
{
	private static readonly List<PlayMakerFSM> s_fsmList = new List<PlayMakerFSM>();

	/// <summary>Every enabled PlayMakerFSM (the receivers of BroadcastAll).</summary>
	public static List<PlayMakerFSM> FsmList { get { return s_fsmList; } }

	private Fsm fsm;

	public PlayMakerFSM()
	{
		fsm = new Fsm();
		fsm.Owner = this;
	}

	public Fsm Fsm { get { return fsm; } }

	public string FsmName { get { return fsm.Name; } set { fsm.Name = value; } }
	public FsmState[] FsmStates { get { return fsm.States; } }
	public FsmVariables FsmVariables { get { return fsm.Variables; } }
	public string ActiveStateName { get { return fsm.ActiveStateName; } }

	/// <summary>Sends the named event to this component's machine.</summary>
	public void SendEvent(string eventName)
	{
		fsm.Event(eventName);
	}

	/// <summary>Replaces the machine by a fresh copy of the template's.</summary>
	public void SetFsmTemplate(FsmTemplate template)
	{
		if (template == null || template.fsm == null) return;
		SetFsm(FsmCopier.Copy(template.fsm));
	}

	/// <summary>Replaces the machine by one read from JSON (see FsmJson).</summary>
	public void LoadFromJson(string json)
	{
		SetFsm(FsmJson.Load(json));
	}

	/// <summary>Replaces the machine (a running one is stopped first). A name already given to the component's machine is kept.</summary>
	public void SetFsm(Fsm newFsm)
	{
		if (newFsm == null) return;
		string oldName = fsm != null ? fsm.Name : null;
		if (fsm != null && fsm.Started) fsm.Stop();
		if (!string.IsNullOrEmpty(oldName) && oldName != "FSM")
		{
			newFsm.Name = oldName;
		}
		fsm = newFsm;
		fsm.Owner = this;
	}

	private void Awake()
	{
		// A copy made by Instantiate shares the original's machine: it gets a machine of its own.
		if (fsm.Owner != this)
		{
			fsm = FsmCopier.Copy(fsm);
			fsm.Owner = this;
		}
		fsm.Init(this);
	}

	private void OnEnable()
	{
		if (!s_fsmList.Contains(this)) s_fsmList.Add(this);
		fsm.OnEnable();
	}

	private void Start()
	{
		fsm.Init(this);
		if (!fsm.Started && !fsm.Finished)
		{
			fsm.Start();
		}
	}

	private void Update()
	{
		fsm.Update();
	}

	private void OnDisable()
	{
		s_fsmList.Remove(this);
	}

	private void OnDestroy()
	{
		s_fsmList.Remove(this);
	}
}

/// <summary>
/// The global variables shared by every FSM. Read from Resources/PlayMakerGlobals.json when there is
/// one ({"variables":[{"name":..,"type":"Int",..}]}); the globals the game's code names are always present.
/// </summary>
public class PlayMakerGlobals : ScriptableObject
{
	private static PlayMakerGlobals s_instance;

	private FsmVariables variables = new FsmVariables();
	public FsmVariables Variables { get { return variables; } }

	/// <summary>The globals the game reads and writes by name (its globals asset holds them).</summary>
	private static readonly string[] s_intGlobals = { "Round", "PlayerCount", "TotalThreat", "UnspentThreat", "MonsterCount", "Aggression" };
	private static readonly string[] s_boolGlobals = { "FEATURE/FIRE", "IsHorrorStep" };

	public static PlayMakerGlobals Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = ScriptableObject.CreateInstance<PlayMakerGlobals>();
				TextAsset text = null;
				try
				{
					text = Resources.Load<TextAsset>("PlayMakerGlobals");
				}
				catch (Exception)
				{
					text = null;
				}
				if (text != null && !string.IsNullOrEmpty(text.text))
				{
					s_instance.variables = FsmJson.LoadVariables(text.text);
				}
				foreach (string name in s_intGlobals)
				{
					if (s_instance.variables.FindFsmInt(name) == null) s_instance.variables.AddVariable(new FsmInt(name));
				}
				foreach (string name in s_boolGlobals)
				{
					if (s_instance.variables.FindFsmBool(name) == null) s_instance.variables.AddVariable(new FsmBool(name));
				}
			}
			return s_instance;
		}
	}
}

/// <summary>
/// An FSM kept as an asset, copied into each PlayMakerFSM or RunFSM that uses it. As a resource it
/// is a JSON file {"fsm":{...}} with the fsm in FsmJson's form.
/// </summary>
public class FsmTemplate : ScriptableObject
{
	public Fsm fsm;
}
