using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// FSMs of the game's common actions (FENVIBEX.Common.Actions) on a GameObject, read from the
	/// PlayMaker stand-in's JSON form and run by the frame loop.
	/// </summary>
	public class PlayMakerTests
	{
		static PlayMakerFSM Fsm(string json)
		{
			PlayMakerFSM fsm = new GameObject("Fsm").AddComponent<PlayMakerFSM>();
			fsm.LoadFromJson(json);
			return fsm;
		}

		// SetFlag raises the Open flag; GetFlag reads it and sends OPEN; TestInt finds Count (3)
		// greater than Limit (2) and sends MORE: the machine rests in More with the flag set.
		[Fact]
		public void FlagAndIntActionsLeadTheMachineToTheStateTheirValuesChoose()
		{
			Engine.Reset();
			PlayMakerFSM fsm = Fsm(@"{'name':'Door','variables':[
				{'name':'Open','type':'Bool','value':false},{'name':'Count','type':'Int','value':3},{'name':'Limit','type':'Int','value':2}],
				'states':[
				{'name':'Raise','actions':[{'type':'FENVIBEX.Common.Actions.SetFlag','fields':{'boolVariable':{'var':'Open'},'boolValue':true}}],'transitions':[{'event':'FINISHED','to':'Check'}]},
				{'name':'Check','actions':[{'type':'FENVIBEX.Common.Actions.GetFlag','fields':{'boolVariable':{'var':'Open'},'isTrue':'OPEN','isFalse':'SHUT'}}],
				 'transitions':[{'event':'OPEN','to':'Compare'},{'event':'SHUT','to':'Shut'}]},
				{'name':'Compare','actions':[{'type':'FENVIBEX.Common.Actions.TestInt','fields':{'LeftSide':{'var':'Count'},'Operator':'GreaterThan','RightSide':{'var':'Limit'},'TrueEvent':'MORE','FalseEvent':'LESS'}}],
				 'transitions':[{'event':'MORE','to':'More'},{'event':'LESS','to':'Less'}]},
				{'name':'More'},{'name':'Less'},{'name':'Shut'}]}");
			Engine.Run(3);

			Assert.True(fsm.FsmVariables.GetFsmBool("Open").Value);
			Assert.Equal("More", fsm.ActiveStateName);
		}

		// WaitForFlag holds the machine until the host raises Ready, then sends GO; Delay waits
		// 0.5 s of simulated time before FINISHED. A flag that already matches fires on entry,
		// and GetFlag on a lowered flag takes the false branch at once.
		[Fact]
		public void WaitForFlagAndDelayHoldTheMachineUntilTheFlagAndTheTime()
		{
			Engine.Reset();
			PlayMakerFSM fsm = Fsm(@"{'name':'Watch','variables':[{'name':'Ready','type':'Bool','value':false},{'name':'Down','type':'Bool','value':false}],
				'states':[
				{'name':'Wait','actions':[{'type':'FENVIBEX.Common.Actions.WaitForFlag','fields':{'boolVariable':{'var':'Ready'},'EventToFire':'GO'}}],'transitions':[{'event':'GO','to':'Pause'}]},
				{'name':'Pause','actions':[{'type':'FENVIBEX.Common.Actions.Delay','fields':{'Seconds':0.5}}],'transitions':[{'event':'FINISHED','to':'Again'}]},
				{'name':'Again','actions':[{'type':'FENVIBEX.Common.Actions.WaitForFlag','fields':{'boolVariable':{'var':'Down'},'EventToFire':'GO','Value':false}}],'transitions':[{'event':'GO','to':'Check'}]},
				{'name':'Check','actions':[{'type':'FENVIBEX.Common.Actions.GetFlag','fields':{'boolVariable':{'var':'Down'},'isTrue':'UP','isFalse':'DOWN'}}],
				 'transitions':[{'event':'UP','to':'Up'},{'event':'DOWN','to':'Done'}]},
				{'name':'Up'},{'name':'Done'}]}");
			Engine.Run(10);
			Assert.Equal("Wait", fsm.ActiveStateName);

			fsm.FsmVariables.GetFsmBool("Ready").Value = true;
			Engine.Step();
			Assert.Equal("Pause", fsm.ActiveStateName);
			float start = Time.time;
			Assert.True(Engine.RunUntil(() => fsm.ActiveStateName != "Pause", 30));
			Assert.InRange(Time.time - start, 0.5f, 0.6f);
			Assert.Equal("Done", fsm.ActiveStateName);
		}
	}
}
