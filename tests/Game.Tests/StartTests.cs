using Xunit;

public class StartTests
{
	[Fact]
	public void QuickLoginMakesAnAccountAndEntersTheFarm()
	{
		Game.Start();
		Assert.Contains("__btn_quick", Game.Do("show Canvas/Login/Enter"));
		Game.Do("click Canvas/Login/Enter/__btn_quick", "wait 3");
		var hud = Game.Do("show Canvas/UIMain/__rect_left_up");
		Assert.Contains("__txt_lv  \"1\"", hud);
		Assert.Contains("__txt_gold  \"1000\"", hud);
		Assert.Equal(UserData.instance.userId, Const.Session.userId);
		Game.NoErrors();
	}
}
