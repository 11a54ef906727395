using System.Linq;
using UnityEngine;
using Xunit;

public class ScreenTests
{
	// A screen of MenuSubRoot's table, opened from the home screen, loads from the player's prefab
	// with its class, whose Start asks the server for the present box's list.
	[Fact]
	public void AMenuScreenOpensWithItsClassAndSendsItsRequest()
	{
		MenuTests.ReachHome();
		Assert.True(EngineHost.RunUntil(() => !ServerClient.Instance.IsBusy(), 300));
		int before = TestGame.Server.Requests.Count;

		Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.PRESENTBOX_ROOT);

		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<MenuPresentBoxRoot>() != null, 300), "no present box");
		Assert.True(EngineHost.RunUntil(() => TestGame.Server.Requests.Skip(before).Any(r => r.Path.StartsWith("/user/presentbox/list/")), 300));
		Assert.Null(Object.FindObjectOfType<MenuHomeRoot>());
	}
}
