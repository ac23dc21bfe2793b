// S6 licence dialog, S7 trial limits: no key is ever made, so every key here is refused.
using UnityEngine;
using Xunit;

public class LicenceTrialTests : GameTest
{
    [Fact]
    public void KeysWithoutBracketsInOrderOrWithOtherDigitsAreRefused()
    {
        foreach (string key in new[] { "", "W123-4567BOB8901-2345", "W123-4567]BOB[8901-2345", "W123-4567[BOB8901-2345" })
        {
            Assert.False(licenseValidate.RetrieveUserInfo(key).valid, key);
            Assert.False(licenseValidate.ValidateLicense(key), key);
        }
        userInformation info = licenseValidate.RetrieveUserInfo("W123-4567[BOB]8901-2345");
        Assert.True(info.valid);
        Assert.Equal(new[] { "BOB", "W" }, new[] { info.info, info.productCode });
        Assert.False(licenseValidate.ValidateLicense("W123-4567[BOB]8901-2345"));
        Assert.False(licenseValidate.ValidateLicense("W123-4567[BOB]8901-2346"));
    }

    [Fact]
    public void FirstMenuOpensTheDialogWhereAStrippedInvalidKeyKeepsTheTrialAndPlayDemoClosesIt()
    {
        server.versionText = "[1.0," + server.url + "buy.html]";
        licenseValidate.registrantInfo = null;
        StartGameUntil(() => LicenceDialog() != null);
        menuControllerScript mc = menuControllerScript.mc;
        Assert.False(mc.mainMenuButton.buttonActive);
        EngineHost.Click("Type or paste registration key here");
        EngineHost.Frame();
        EngineHost.TypeText("textEntry", " w123 - 4567 [an na] 8901-2345 ");
        EngineHost.Frame();
        Assert.Equal("ANNA", licenseValidate.registrantInfo);

        EngineHost.Click("Unlock!");
        EngineHost.Click("Get Now...");
        EngineHost.Frame();
        Assert.Equal(new[] { server.url + "buy.html?ver=1.0&plat=w" }, EngineHost.openedURLs.ToArray());
        Assert.True(gameControllerScript.demo);
        Assert.False(PlayerPrefs.HasKey("License"));
        Assert.Equal("Trial Version 1.0", mc.versionIndicator[0].text);

        EngineHost.Click("Play Demo");
        Assert.True(EngineHost.RunUntil(() => mc.mainMenuButton.buttonActive && !menuControllerScript.menuFocus, 5));
        Assert.Null(LicenceDialog());
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void TheLaunchCountMessageShowsFromTheTenthToTheFortyNinthLaunch()
    {
        foreach (int launches in new[] { 9, 10, 49, 50 })
        {
            PlayerPrefs.SetInt("numberOfLaunches", launches);
            licenseValidate.Initialize();
            Assert.Equal(launches > 9 && launches < 50, licenseValidate.bonus);
            Assert.Equal(launches + 1, PlayerPrefs.GetInt("numberOfLaunches"));
        }
        Assert.Contains(" 49 times", licenseValidate.bonusText);
    }
}
