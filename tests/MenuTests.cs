using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;

/// <summary>The main menu (scene 0): team, graphics, upgrades, saved progress, the backdrop battle and the outside services.</summary>
public class MenuTests : SceneTest
{
    static bool Logged(string line) => EngineHost.Log.Contains(line);
    static bool LoggedLike(string part) => EngineHost.Log.Any(l => l.Contains(part));
    static void NoException() => Assert.DoesNotContain(EngineHost.Log, l => l.Contains("Exception"));
    static GameObject Picker() => GameObject.Find("Canvas").transform.Find("TeamSelection").gameObject;
    static Button Row(int i) => UpgradeCharacters.Instance.ClassButtons[i];
    static string Label(Button b) => b.GetComponentInChildren<Text>().text;

    // Job 1: a first run shows the picker; the choice is saved and hides the picker on the next load and after a restart.
    [Fact]
    public void TeamIsPickedOnceAndThePickerStaysHiddenOnTheNextLoad()
    {
        EngineHost.LoadScene(0);
        EngineHost.Frame();
        Assert.True(Picker().activeSelf);

        EngineHost.Click(Find<Button>("MobButton"));
        Assert.Equal(TeamType.Mob, SaveData.Instance.Type);
        Assert.True(SaveData.Instance.TeamSelected);
        Assert.True(GSF_SaveLoad.LoadProgress().TeamSelected);
        Assert.False(Picker().activeSelf);

        EngineHost.LoadScene(0);
        EngineHost.Frame();
        Assert.False(Picker().activeSelf);

        Restart();
        EngineHost.LoadScene(0);
        EngineHost.Frame();
        Assert.False(Picker().activeSelf);
        Assert.Equal(TeamType.Mob, SaveData.Instance.Type);
        NoException();
    }

    // Job 2: step 2 sets quality 4; the step and post-processing are saved, shown when the panel reopens and in force after a restart.
    [Fact]
    public void GraphicsChoiceIsAppliedSavedAndShownAgainAfterARestart()
    {
        EngineHost.LoadScene(0);
        EngineHost.Frame();
        var slider = Find<Slider>("QualitySlider");
        var toggle = Find<Toggle>("PostProcessingToggle");
        slider.value = 2;
        toggle.isOn = true;
        EngineHost.Click(Find<Button>("SaveGraphicsButton"));
        Assert.Equal(4, QualitySettings.GetQualityLevel());
        Assert.Equal(2, SaveData.Instance.qualitysetting);
        Assert.True(SaveData.Instance.Postprocessing);

        // Moved but not saved: reopening the panel (EnableDisableEvents) shows the saved choice again.
        slider.value = 0;
        toggle.isOn = false;
        GameObject panel = GameObject.Find("GraphicsSettings");
        panel.SetActive(false);
        panel.SetActive(true);
        Assert.Equal(2, slider.value);
        Assert.True(toggle.isOn);

        Restart();
        EngineHost.LoadScene(0);
        EngineHost.Frame();
        Assert.Equal(2, Find<Slider>("QualitySlider").value);
        Assert.Equal(4, QualitySettings.GetQualityLevel());
        Assert.True(Find<Toggle>("PostProcessingToggle").isOn);
        NoException();
    }

    // Job 2's rule: steps 0/1/2 give levels 0/2/4 from the slider and from an int; any other step leaves the level.
    [Fact]
    public void QualityStepsMapToLevelsAndOtherStepsChangeNothing()
    {
        EngineHost.LoadScene(0);
        var graphics = Find<GraphicsSettings>("GraphicsSettings");
        var slider = Find<Slider>("QualitySlider");
        foreach ((int step, int level) in new[] { (1, 2), (0, 0), (2, 4) })
        {
            slider.value = step;
            graphics.value(slider);
            Assert.Equal(level, QualitySettings.GetQualityLevel());
        }
        slider.value = 3;
        graphics.value(slider);
        Assert.Equal(4, QualitySettings.GetQualityLevel());

        graphics.value(1);
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        graphics.value(0);
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        graphics.value(2);
        Assert.Equal(4, QualitySettings.GetQualityLevel());
        graphics.value(-1);
        Assert.Equal(4, QualitySettings.GetQualityLevel());
    }

    // Job 8: StartFightForMainMenu starts the backdrop battle; menu units keep the targets they were given and hit them.
    [Fact]
    public void MenuUnitsStartFighting()
    {
        EngineHost.LoadScene(0);
        EngineHost.Seconds(3);
        NPCBehaviour[] units = GameObject.Find("MenuUnits").GetComponentsInChildren<NPCBehaviour>();
        Assert.Equal(8, units.Length);
        Assert.All(units, u => Assert.True(u.Health < MenuScene.MenuHealth, u.name + " was never hit"));
        var brawlerA = Find<NPCBehaviour>("Brawler_A");
        Assert.Equal(Find<NPCBehaviour>("Brawler_B"), brawlerA.TargetAI_B);
        Assert.Equal(NPCStates.Attack, brawlerA.GetComponent<NPCStateManager>().State);
        NoException();
    }

    // Job 9 / issue 7: a row per non-epic character; two buys (the second with exactly its price), then a refusal;
    // the bought level is read back after a restart.
    [Fact]
    public void UpgradeIsBoughtTwiceThenRefusedForWantOfGems()
    {
        EngineHost.LoadScene(0);
        SaveData.Instance.Gems = 30;
        EngineHost.Frames(2);
        var rows = UpgradeCharacters.Instance;
        Assert.Equal(16, rows.ClassButtons.Count);
        Assert.Equal(GameMeta.GetMetaList().Take(16).Select(m => m.CharacterName), rows.Info.Select(i => i.TroopName.text));
        Assert.All(rows.ClassButtons, b => Assert.Equal("10", Label(b)));
        Assert.Equal("30", rows.GemsText.text);
        UpgradeInfo info = rows.Info[0];
        Assert.Equal("100", info.Health.text);
        Assert.Equal(GameMeta.GetCharacterMeta(0, 0).IconTeamA, info.Icon.sprite);

        EngineHost.Click(Row(0));
        Assert.Equal(20, SaveData.Instance.Gems);
        Assert.Equal("20", rows.GemsText.text);
        Assert.Equal(1, GSF_SaveLoad.LoadProgress().CharacterIDs[0].UpgradeID);
        Assert.Equal("125", info.Health.text);
        Assert.Equal("14", info.Damage.text);
        Assert.Equal("20", Label(Row(0)));

        EngineHost.Click(Row(0));
        Assert.Equal(0, SaveData.Instance.Gems);
        Assert.Equal(2, GSF_SaveLoad.LoadProgress().CharacterIDs[0].UpgradeID);
        Assert.Equal("150", info.Health.text);
        Assert.Equal("最高", Label(Row(0)));
        Assert.False(Row(0).interactable);

        EngineHost.Click(Row(1));
        Assert.Equal(0, SaveData.Instance.Gems);
        Assert.Equal("0", rows.GemsText.text);
        Assert.Equal(0, SaveData.Instance.GetCharacter(1).UpgradeID);
        Assert.Equal("140", rows.Info[1].Health.text);
        Assert.Equal("10", Label(Row(1)));

        Restart();
        EngineHost.LoadScene(0);
        EngineHost.Frames(2);
        Assert.Equal(2, SaveData.Instance.GetCharacter(0).UpgradeID);
        Assert.Equal("最高", Label(Row(0)));
        Assert.False(Row(0).interactable);
        Assert.Equal("150", UpgradeCharacters.Instance.Info[0].Health.text);
        NoException();
    }

    // Job 12 in the menu: the credits swap, and an end panel that sets its team labels and stops the fight music on open.
    [Fact]
    public void PanelsSwapAndTheEndPanelSetsItsLabelsWhenOpened()
    {
        EngineHost.LoadScene(0);
        EngineHost.Frame();
        GameObject main = GameObject.Find("MainPanel");
        GameObject credits = GameObject.Find("Canvas").transform.Find("CreditsPanel").gameObject;
        EngineHost.Click(Find<Button>("CreditsButton"));
        Assert.False(main.activeSelf);
        Assert.True(credits.activeSelf);
        EngineHost.Click(Find<Button>("BackButton"));
        Assert.True(main.activeSelf);
        Assert.False(credits.activeSelf);

        NPCManager manager = NPCManager.Instance;
        manager.FightGameplay.Play();
        manager.BattleCompleted.SetActive(true);
        Assert.Equal("暴徒", Find<Text>("StatsTeamA").text);
        Assert.Equal("战士", Find<Text>("StatsTeamB").text);
        Assert.False(manager.FightGameplay.isPlaying);
        manager.BattleCompleted.SetActive(false);
        NoException();
    }

    // Job 14 / issue 4: products are requested; unpaid answers unlock nothing; a paid purchase or restore of the
    // remove-ads product hides the banner; a paid purchase of the other product does not.
    [Fact]
    public void AdsAreRemovedOnlyByAVerifiedPurchaseOrRestore()
    {
        EngineHost.LoadScene(0);
        EngineHost.Frame();
        Assert.True(Logged("Billing: request for 2 products"));
        EngineHost.Click(Find<Button>("RemoveAdsButton"));
        EngineHost.Click(Find<Button>("RestoreButton"));
        Assert.False(ConsoliAds.Instance.hideAds);
        Assert.False(LoggedLike("HideBanner"));

        Billing.AnswerPaidForTest(Scenes.PurchaseIds[1]);
        PurchaseController.Instance.BuyProduct(1);
        Assert.False(ConsoliAds.Instance.hideAds);

        Billing.AnswerPaidForTest(Scenes.PurchaseIds[0]);
        EngineHost.Click(Find<Button>("RemoveAdsButton"));
        Assert.True(ConsoliAds.Instance.hideAds);
        Assert.True(LoggedLike("ConsoliAds: HideBanner"));

        Restart();
        EngineHost.LoadScene(0);
        EngineHost.Frame();
        Billing.AnswerPaidForTest(Scenes.PurchaseIds[0]);
        EngineHost.Click(Find<Button>("RestoreButton"));
        Assert.True(ConsoliAds.Instance.hideAds);
        NoException();
    }

    // Job 15 / issue 4: Play Games is activated; sign-in is tried two seconds after start (refused); no score is sent
    // without sign-in; the board shows online; Play loads the battle.
    [Fact]
    public void LeaderboardSignsInAfterTwoSecondsAndPlayLoadsTheBattle()
    {
        EngineHost.LoadScene(0);
        Assert.True(Logged("PlayGames: activated"));
        EngineHost.Seconds(1.9f);
        Assert.False(LoggedLike("sign-in"));
        EngineHost.Seconds(0.2f);
        Assert.True(Logged("PlayGames: sign-in asked: refused"));
        Assert.True(Logged("Login failed"));

        var board = Find<LeaderBoardScript>("LeaderBoard");
        board.OnAddScoreToLeaderBorad();
        Assert.False(LoggedLike("score"));
        EngineHost.Click(Find<Button>("LeaderboardButton"));
        Assert.True(Logged("PlayGames: leaderboard CgkI_unitbattle_top shown"));
        board.OnLogOut();
        Assert.True(Logged("PlayGames: signed out"));

        EngineHost.Click(Find<Button>("PlayButton"));
        EngineHost.Frame();
        Assert.Null(GameObject.Find("MenuUnits"));
        Assert.NotNull(GameObject.Find("GridA"));
    }

    // Job 15 offline: no sign-in and no board.
    [Fact]
    public void LeaderboardDoesNothingOffline()
    {
        EngineHost.Online = false;
        EngineHost.LoadScene(0);
        EngineHost.Seconds(3);
        EngineHost.Click(Find<Button>("LeaderboardButton"));
        Assert.False(LoggedLike("sign-in"));
        Assert.False(LoggedLike("leaderboard"));
    }

    // Job 16 / issue 4: GameStart after Initialize; a resume only after a pause, once; quit; nothing refused.
    [Fact]
    public void AnalyticsGetsStartPauseResumeAndQuit()
    {
        EngineHost.LoadScene(0);
        EngineHost.Frame();
        Assert.True(Logged("GameAnalytics: progression event Start GameStart"));
        EngineHost.Pause(false);
        Assert.False(LoggedLike("GameResume"));

        EngineHost.Pause(true);
        EngineHost.Pause(false);
        EngineHost.Pause(false);
        EngineHost.Quit();
        string[] events = EngineHost.Log.Where(l => l.StartsWith("GameAnalytics: progression event")).ToArray();
        Assert.Equal(new[] { "Start GameStart", "Complete GamePaused", "Start GameResume", "Complete GameQuit" },
            events.Select(l => l.Substring("GameAnalytics: progression event ".Length)));
    }

    // Job 17: each text's index, name and content, each button's name, between header and footer; an empty list sends the header only.
    [Fact]
    public void TextsAndButtonsAreSentToTheAndroidActivity()
    {
        EngineHost.LoadScene(0);
        static string Msg(string s) => "AndroidJavaClass com.zalnerio.pro.MainActivity.ShowMsg(" + s + ")";
        ShowImageOnButtons.showText(new[] { Find<Text>("Title"), Find<Text>("Version") }, "dump");
        ShowImageOnButtons.showButton(new[] { Find<Button>("OkButton"), Find<Button>("CancelButton") });
        ShowImageOnButtons.showText(new Text[0], "none");
        ShowImageOnButtons.showButton(new Button[0]);
        Assert.Equal(new[]
        {
            Msg("-------------text----------------dump"), Msg("0--Title--Unit Battle"), Msg("1--Version--1.0"),
            Msg("---------------------------------dump"),
            Msg("--------------button---------------"), Msg("0--OkButton text:Text (UnityEngine.RectTransform)"),
            Msg("1--CancelButton text:Text (UnityEngine.RectTransform)"), Msg("---------------------------------"),
            Msg("-------------text----------------none"), Msg("--------------button---------------"),
        }, EngineHost.Log.Where(l => l.StartsWith("AndroidJavaClass")));
    }
}
