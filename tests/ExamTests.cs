using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The training exams, from the menu's list to an exam won and the re-rolls it gives.</summary>
public class ExamTests : GameTest, IDisposable
{
    public ExamTests() { ChallengeLevels.Follow(); }

    void IDisposable.Dispose()
    {
        ChallengeLevels.Stop();
        Dispose();
    }

    /// <summary>The menu's exam list: its panel at the screen's centre, the description panel, and an entry an exam, 200 px apart.</summary>
    static tutorialInfos[] ExamList(params string[] exams)
    {
        fakeMenu menu = new GameObject("Menu", typeof(fakeMenu)).GetComponent<fakeMenu>();
        menu.TutoPanel = new GameObject("TutoPanel");
        menu.TutoPanel.transform.position = new Vector3(960, 540, 0);
        menu.DescPanel = new GameObject("DescPanel");
        new GameObject("Text", typeof(Text)).transform.SetParent(menu.DescPanel.transform, false);
        Transform content = new GameObject("Content").transform;
        content.SetParent(menu.TutoPanel.transform, false);
        return exams.Select((exam, i) =>
        {
            tutorialInfos entry = new GameObject(exam, typeof(tutorialInfos)).GetComponent<tutorialInfos>();
            entry.transform.SetParent(content, false);
            entry.transform.localPosition = new Vector3(0, -200 * i, 0);
            entry.SceneName = entry.DescriptionKey = exam;
            return entry;
        }).ToArray();
    }

    /// <summary>The player clicks the exam's entry in the menu's list.</summary>
    static GameManager OpenExam(string scene)
    {
        ExamList(scene)[0].LaunchScene();
        return ExamOpened(scene);
    }

    /// <summary>Runs until the exam's level has its fleets.</summary>
    static GameManager ExamOpened(string scene)
    {
        Assert.True(ChallengeLevels.RunUntilLevel(scene));
        Assert.True(Engine.RunUntil(() => GameManager.singleton.currentPlayer != null, 30));
        return GameManager.singleton;
    }

    /// <summary>The exam ends (its goal met, or the player gives up); the player clicks through the examiner's words until the next level loads.</summary>
    static void EndExam(GameManager gm, bool passed)
    {
        if (passed) gm.dialogueUI.displayDialogue(GameObject.Find("exam_goal").GetComponent<Dialogue>());
        else gm.surrendOK();
        for (int i = 0; i < 10 && gm.dialogueUI.dialogueDisplaying; i++) ChallengeLevels.Click();
        Assert.False(gm.dialogueUI.dialogueDisplaying);
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "loading", 10));
    }

    [Fact]
    public void TheExamListShowsTheDescriptionOfTheEntryAtItsCentre()
    {
        Transform content = ExamList("examen_00", "examen_01")[0].transform.parent;
        Text desc = fakeMenu.singleton.DescPanel.GetComponentInChildren<Text>();
        Engine.Frame();
        Assert.Equal("Exam 1: movement", desc.text);

        content.localPosition = new Vector3(0, 180, 0); // scrolled: the second entry is near the centre
        Engine.Frame();
        Assert.Equal("Exam 2: shooting", desc.text);

        content.localPosition = new Vector3(0, 100, 0); // between the two: neither is in the band, the text stays
        I2.Loc.LocalizationManager.CurrentLanguage = "French";
        Engine.Frame();
        Assert.Equal("Exam 2: shooting", desc.text);
    }

    [Fact]
    public void AnExamOpenedFromItsEntryAndPassedRaisesLastExamAndLoadsTheNextWhoseBattleGivesTheReRoll()
    {
        GameManager gm = OpenExam("examen_03");
        Assert.Equal(gameMode.EGameMode.examen, gm.mode.gameModeVar);
        Assert.Equal(3, gm.examID);
        Assert.Equal(new[] { "Lord Daros", "Sword 1", "Sword 2" }, BattleScene.P1.units.Select(s => s.GetComponent<ShipProfile>().shipName));
        Assert.Equal(0, BattleScene.P1.orderReroll);

        EndExam(gm, true);

        Assert.Equal(4, PlayerPrefs.GetInt("Last Exam", 0));
        Assert.Equal("examen_04", nextLevelName.levelName);
        gm = ExamOpened("examen_04");
        Assert.Equal(4, gm.examID);
        Assert.Equal(1, BattleScene.P1.orderReroll);
    }

    [Theory]
    [InlineData("examen_09", 12, true, 12, "examen_10")] // an earlier exam passed again
    [InlineData("examen_16", 3, true, 17, "menu")] // the last of its series: back to the menu
    [InlineData("examen_09", 3, false, 3, "examen_09")] // failed: the same exam again
    public void LastExamNeverGoesDown(string scene, int before, bool passed, int after, string next)
    {
        PlayerPrefs.SetInt("Last Exam", before);
        GameManager gm = OpenExam(scene);

        EndExam(gm, passed);

        Assert.Equal(after, PlayerPrefs.GetInt("Last Exam", 0));
        Assert.Equal(next, nextLevelName.levelName);
    }

    [Theory]
    [InlineData(0, 0)]
    [InlineData(8, 1)]
    [InlineData(9, 2)]
    [InlineData(14, 2)]
    [InlineData(15, 3)]
    public void EachPlayerGetsTheReRollsOfTheExamsPassed(int lastExam, int rerolls)
    {
        PlayerPrefs.SetInt("Last Exam", lastExam);
        BattleScene.Load(gameMode.EGameMode.skirmish, new[] { BattleScene.Card("IM_Lunar") }, new[] { BattleScene.Card("CH_Murder") });

        Assert.Equal(rerolls, BattleScene.P1.orderReroll);
        Assert.Equal(rerolls, BattleScene.P2.orderReroll);
    }
}
