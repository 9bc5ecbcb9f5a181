// J1: the start panel, the version check and where it leads.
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

        client = Client.Boot(savedUser: "alice");
        client.Until(() => client.Shows("enterGame"), "the enter button");
    }
}
