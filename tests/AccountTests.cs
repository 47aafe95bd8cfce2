using UnityEngine;
using Xunit;

public class AccountTests
{
    [Fact]
    public void RegisterByEmailReachesHome()
    {
        string email = Game.RegisterToHome();
        Assert.Equal(email, UserManager.instance.UserData.user_data.sebar_user_email);
        Assert.Equal(3, PlayerPrefs.GetInt(ZalvoLia.Constants.PLAYER_LOGIN_TYPE));
        Assert.Contains("CashText \"500\"", Game.Show("GameManager"));
    }
}
