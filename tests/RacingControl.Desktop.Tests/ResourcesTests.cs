/*
 * Switches the ResourcesManager culture through zh-TW, zh-CN and en-US, checking that the static
 * Resources texts follow each switch and that each switch raises one PropertyChanged named
 * Resources.
 */
using RacingControl.Desktop.Properties;

namespace RacingControl.Desktop.Tests;

public class ResourcesTests
{
    [Fact]
    public void ChangingTheCultureSwitchesEveryText()
    {
        var changes = new List<string?>();
        ResourcesManager.Instance.PropertyChanged += (o, e) => changes.Add(e.PropertyName);
        try
        {
            ResourcesManager.Instance.ChangeCulture("zh-TW");
            Assert.Equal(("首頁", "韌體下載失敗。"), (Resources.home_page, Resources.firmware_update_network_timeout));
            ResourcesManager.Instance.ChangeCulture("zh-CN");
            Assert.Equal("首页", Resources.home_page);
            ResourcesManager.Instance.ChangeCulture("en-US");
            Assert.Equal("Home", Resources.home_page);
            Assert.Equal(["Resources", "Resources", "Resources"], changes);
        }
        finally
        {
            // Restores English even when an assertion fails, since the singleton's culture
            // outlives this test.
            ResourcesManager.Instance.ChangeCulture("en-US");
        }
    }
}
