/*
 * One right tap in level1_2 must carry the hero to the exit and make level1_3 active within 500
 * steps.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SmokeTests : Kit
{
	[Fact]
	public void RunKeyTakesTheHeroToTheExitAndTheNextLevelLoads()
	{
		Level.Load("level1_2");
		Host.Run(5);
		Host.Tap(KeyCode.RightArrow);
		Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "level1_3", 500));
	}
}
