// The start panel, the version check and where it leads.
namespace GameTests;

using Xunit;

public class StartTests
{
    [Fact]
    public void StartChecksTheVersionThenAsksForLoginOrOffersTheSavedAccount()
    {
        Client client = Client.Boot();
        Assert.Equal("V 0.1.13", client.Get<UnityEngine.UI.Text>("verText").text);
        client.Until(() => UIManager.Instance.IsPanel("login"), "the login panel");

        // The server does not answer: the start panel's check shows the tip.
        GlobalData.URL = "http://127.0.0.1:1/gtl";
        UIManager.Instance.PushPanel("start");
        client.Until(() => client.Shows("获取版本信息出错: 服务器无响应"), "the tip");

        client = Client.Boot(savedUser: "alice");
        client.Until(() => client.Shows("enterGame"), "the enter button");
    }
}
