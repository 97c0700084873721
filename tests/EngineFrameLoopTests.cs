using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public class EngineFrameLoopTests
	{
		// RotateObject turns by speed * deltaTime in each Update: 90 frames of simulated time
		// (3 s) at 40 degrees a second turn it 120 degrees about Y.
		[Fact]
		public void RotateObjectTurnsWithSimulatedTime()
		{
			Engine.Reset();
			GameObject go = new GameObject("Spinner");
			go.AddComponent<RotateObject>();
			Engine.Run(90);
			Assert.Equal(120f, go.transform.localEulerAngles.y, 2);
		}
	}
}
