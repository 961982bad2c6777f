using System.Linq;
using Game.Client;
using Game.Client.Mono.Game;
using UnityEngine;
using Werewolf;
using Xunit;
using St = Werewolf.Stage;

// Issue "Game stages: night and day": stages and results pushed from the server's console, choices sent by
// CanvasGame as the scene runs it, relayed by the server; the engine at seat 1, bots at seats 2-4.
public class GameStagesTests
{
    // A started 4-seat game (1 villager, 1 werewolf, witch, seer; speeches of `speak` seconds), the engine's role pushed.
    static Session Game(Role role, out Bot[] bots, byte speak = 60)
    {
        var s = new Session();
        s.Login();
        // AtTable with 3 gives the three bots; the table data carries the config and the speech
        // length in seconds from speak.
        bots = s.AtTable(3, new TableData { _name = "t", _config = WerewolfConfig.GetTheConfig(1, 1, Role.Witch, Role.Seer), _secondsSpeak = speak });
        // EnterButton2CB is the engine's ready button (it reads 准备 between games). With the bots'
        // ReadyMessages every seat is ready, and a known role is the sign that the game has
        // started.
        s.Do("call CanvasGame EnterButton2CB");
        foreach (var b in bots) b.Send(new ReadyMessage());
        Ok(s, s.Until(() => GameData.Data._role != Role.Unknown));
        // The role dealt by the server is random, so Deal then sets the engine's role to the one
        // the test needs.
        Deal(s, 0, role);
        return s;
    }

    static void Deal(Session s, int seat, Role role)
    {
        // The push always goes to the engine's user but names a seat in _to0. Only seat 0 is
        // checked: for another seat the condition holds at once, so Deal(s, 1, Role.Werewolf) only
        // pushes.
        s.Server.Console($"push GameActionMessage @{DataRuntime.UserData._id} _action=2 _stage=5 _to0={seat} _to1={(byte)role}");
        Assert.True(s.Until(() => seat > 0 || GameData.Data._role == role));
    }

    // A stage to everyone; a result to the engine.
    static void To(Session s, St stage, int from = 255, int to0 = 255, int to1 = 255) =>
        s.Server.Console($"push GameActionMessage _action=255 _stage={(int)stage} _from={from} _to0={to0} _to1={to1}");

    static void Push(Session s, GameAction a, int stage, int from = 255, int to0 = 255, int to1 = 255) =>
        s.Server.Console($"push GameActionMessage @{DataRuntime.UserData._id} _action={(byte)a} _stage={stage} _from={from} _to0={to0} _to1={to1}");

    // A bot's choice, until the server has relayed it.
    static void Act(Bot b, GameAction a, int stage, int from, int to0 = 255)
    {
        // The bot's 0-based seat goes in _from. The seat fields are bytes and the stage a short,
        // so the ints are cast to fit.
        b.Send(new GameActionMessage { _action = (byte)a, _stage = (short)stage, _from = (byte)from, _to0 = (byte)to0 });
        b.Wait<GameActionMessage>(m => m._action == (byte)a && m._from == from && m._stage == stage);
    }

    // A head's control button ("Player2") or an enter button ("EnterButton1CB"), then the confirm dialog's button.
    static void Choose(Session s, string button, string answer = "OnButtonCB1")
    {
        // A name starting with Player is a head, reached through its CtrlButton callback; any
        // other name is a callback on CanvasGame itself.
        s.Do(button.StartsWith("Player") ? $"call CanvasGame/{button} CtrlButtonCB" : "call CanvasGame " + button);
        // One frame lets the confirm dialog be created before its button is called, and one frame
        // after lets the answer take effect.
        s.Frames(1);
        // OnButtonCB1 confirms. OnButtonCB2 cancels, as the Cupid step does.
        s.Do("call CanvasDialog/SendActionDialog(Clone) " + answer);
        s.Frames(1);
    }

    /// <summary>
    /// The scene dump is the assertion's message, so a failure shows what was on screen.
    /// </summary>
    static void Ok(Session s, bool condition) => Assert.True(condition, s.Show());
    /// <summary>
    /// Any dump line under a ChatBox path that contains the text counts, even when the text is only
    /// part of that chat line.
    /// </summary>
    static bool Chat(Session s, string text) => s.Until(() => s.Show().Split('\n').Any(l => l.Contains("/ChatBox/") && l.Contains(text)));
    /// <summary>
    /// The " [" right after CtrlButton ties the match to that object on that head and not to a
    /// longer name or a child's path.
    /// </summary>
    static bool Button(Session s, int seat) => s.Shows($"CanvasGame/Player{seat}/CtrlButton [");

    [Fact]
    public void NightRolesActOneAfterAnotherWhileTheOthersWait()
    {
        using var s = Game(Role.Villager, out var bots);
        // As a villager the engine only gets the judge's call for the seer; five frames later no
        // head offers a control button.
        To(s, St.Seer_N1);
        Ok(s, Chat(s, "预言家出来，预言家请验人"));
        s.Frames(5);
        Assert.DoesNotContain("/CtrlButton [", s.Show());

        // Deal gives the engine a new role between steps, so one game walks through the night
        // roles in turn.
        Deal(s, 0, Role.Cupido);
        To(s, St.Cupido);
        Ok(s, s.Until(() => Button(s, 2)));
        // Cupid picks two heads: Player2 here, then Player3 through Choose, which also answers the
        // dialog.
        s.Do("call CanvasGame/Player2 CtrlButtonCB");
        Choose(s, "Player3", "OnButtonCB2"); // cancelled: the lover cards go, the buttons are back
        Ok(s, Button(s, 2) && !s.Shows("Player2/FereCard"));
        s.Do("call CanvasGame/Player2 CtrlButtonCB");
        s.Do("call CanvasGame/Player3 CtrlButtonCB");
        Ok(s, s.Shows("\"您确定将2号玩家和3号玩家设置为恋人吗？\""));
        s.Do("call CanvasDialog/SendActionDialog(Clone) OnButtonCB1");
        Ok(s, Chat(s, "2号玩家和3号玩家成为情侣"));
        // to0 0 and to1 3 name the lovers by 0-based seat, so the lover cards show on Player1 and
        // Player4.
        To(s, St.Lovers, to0: 0, to1: 3);
        Ok(s, s.UntilShows("CanvasGame/Player4/FereCard ["));
        Assert.Contains("CanvasGame/Player1/FereCard [", s.Show());

        Deal(s, 0, Role.WildChild);
        To(s, St.WildChild_N1);
        Ok(s, s.Until(() => Button(s, 2)));
        Choose(s, "Player2");
        Ok(s, Chat(s, "你认了2号玩家为榜样"));

        Deal(s, 0, Role.Guard);
        // from 2 is the 0-based seat of Player3, which is why Player3's button is the one that
        // must be missing.
        To(s, St.Guard_N1, from: 2); // guarded last night: not again
        Ok(s, s.Until(() => Button(s, 2)) && !Button(s, 3));
        Choose(s, "Player2");
        Ok(s, Chat(s, "你守护了2号玩家"));

        Deal(s, 0, Role.Seer);
        To(s, St.Seer_N1);
        // The seer gets no button on its own head.
        Ok(s, s.Until(() => Button(s, 2)) && !Button(s, 1));
        Choose(s, "Player2");
        // to0 1 is the seat that was checked, shown in the chat as 2号.
        Push(s, GameAction.See, 60, 0, 1, 1);
        Ok(s, Chat(s, "2号玩家是狼人"));

        Deal(s, 0, Role.Werewolf);
        // Seat 1 (Player2) is made a werewolf too, so the kill panel shows a second wolf, Wolf2,
        // still waiting.
        Deal(s, 1, Role.Werewolf);
        To(s, St.Kill_N1);
        Ok(s, s.UntilShows("WerewolfKillInfo/Wolf2 [Text] \"2号狼人:等待操作\""));
        Ok(s, s.UntilShows("WerewolfKillInfo/Timer [Text] \"44\""));
        Choose(s, "Player3");
        Ok(s, s.UntilShows("Wolf1 [Text] \"1号狼人:选择杀3号玩家\""));
        // The bot at seat 1, Wolf2, picks 0-based seat 2, which the panel shows as player 3.
        Act(bots[0], GameAction.Kill, 70, 1, 2);
        Ok(s, s.UntilShows("Wolf2 [Text] \"2号狼人:选择杀3号玩家\""));
        // The engine's choice can change after it is made: giving up the kill replaces its earlier
        // pick of player 3.
        Choose(s, "EnterButton1CB"); // "弃刀"
        Ok(s, s.UntilShows("Wolf1 [Text] \"1号狼人:选择弃刀\""));
        // The result names 0-based seat 2 as the victim, and the kill panel then closes.
        Push(s, GameAction.KillResult, 70, to0: 2);
        Ok(s, Chat(s, "狼人杀了3号玩家"));
        Ok(s, s.Until(() => !s.Shows("WerewolfKillInfo")));

        Deal(s, 0, Role.Witch);
        // from 2 is the fallen player, shown as player 3. In these tests to0 0 comes with the
        // spent-antidote line and to1 0 with the spent-poison line, so to0 and to1 stand for the
        // antidote and the poison.
        To(s, St.Witch_N1, from: 2, to0: 1, to1: 1);
        Ok(s, Chat(s, "3号玩家倒下了，若需要解救请点击下面的解救按钮"));
        // With both potions left, the second enter button reads 不操作 (no action) and the heads can
        // still be picked.
        Ok(s, s.Shows("ButtonEnter2/Text [Text] \"不操作\"") && Button(s, 2));
        Choose(s, "EnterButton1CB"); // "解救"
        Ok(s, Chat(s, "你把解药给了3号玩家"));
        To(s, (St)280, from: 2, to0: 0, to1: 1); // the next night: the antidote is gone
        Ok(s, Chat(s, "您的解药已使用，无法知道哪位玩家遇害"));
        Ok(s, s.Until(() => Button(s, 2)));
        // Only the poison is left, so picking a head now poisons it.
        Choose(s, "Player2");
        Ok(s, Chat(s, "你毒杀了2号玩家"));
    }

    [Fact]
    public void PoliceElectionWithSpeechesVotePkAndTheBadge()
    {
        using var s = Game(Role.Villager, out var bots);
        // The engine is first asked whether to run for sheriff, on the second enter button (不上警,
        // not running).
        To(s, St.PoliceJoin);
        Ok(s, s.UntilShows("ButtonEnter2/Text [Text] \"不上警\""));
        Act(bots[0], GameAction.Police_Join, 110, 1);
        Act(bots[1], GameAction.Police_Join, 110, 2); // each join first to its sender only: the others still choose
        s.Frames(5);
        // Five frames after both joins the engine is still asked, and no candidate card shows yet.
        Ok(s, s.Shows("ButtonEnter2/Text [Text] \"不上警\"") && !s.Shows("SheriffCard"));
        Choose(s, "EnterButton2CB");
        // Declining removes both enter buttons.
        Assert.DoesNotContain("CanvasGame/ButtonEnter", s.Show());
        To(s, St.PoliceSpeak, from: 1);
        // The candidates' chat lines and cards appear only once the speaking stage starts.
        Ok(s, Chat(s, "2号玩家上警") && Chat(s, "3号玩家上警") && s.Shows("CanvasGame/Player2/SheriffCard [") && s.Shows("CanvasGame/Player3/SheriffCard ["));
        // By now bots[0] has been sent the join from seat 2 as well.
        bots[0].Wait<GameActionMessage>(m => m._action == (byte)GameAction.Police_Join && m._from == 2);
        Ok(s, Chat(s, "2号玩家请发言") && s.UntilShows("CanvasGame/Player2/Speaking ["));
        // The engine did not run, so it gets no buttons during the candidates' speeches.
        Assert.DoesNotContain("CanvasGame/ButtonEnter", s.Show());

        To(s, St.PoliceVote);
        // Only the two candidates can be voted for; Player4 did not run.
        Ok(s, s.Until(() => Button(s, 2) && Button(s, 3)) && !Button(s, 4));
        // The bot at seat 3 votes for 0-based seat 2, Player3.
        Act(bots[2], GameAction.Police_Vote, 120, 3, 2);
        s.Frames(5);
        Ok(s, Button(s, 2) && Button(s, 3)); // the other's vote leaves one's own choice
        Choose(s, "Player2");
        To(s, St.PoliceVoteCount);
        // The engine's vote reaches the bots with 0-based seats: from 0, for seat 1.
        bots[2].Wait<GameActionMessage>(m => m._action == (byte)GameAction.Police_Vote && m._from == 0 && m._to0 == 1);
        To(s, St.PolicePKSpeak, from: 1);
        Ok(s, Chat(s, "2号,3号票数相同") && Chat(s, "现在进入平票PK环节"));
        // The tally has one vote each, from the engine for Player2 and from seat 4 for Player3,
        // hence the tie and the PK.
        Ok(s, s.Shows("1号玩家把票投给了2号玩家") && s.Shows("4号玩家把票投给了3号玩家"));
        To(s, St.PolicePKVote); // the two in the PK
        Ok(s, s.Until(() => Button(s, 2) && Button(s, 3)) && !Button(s, 4));
        Choose(s, "EnterButton1CB"); // "弃票"
        To(s, St.PolicePKVoteCount);
        // Abstaining sends a Police_Vote whose _to0 is 255.
        bots[2].Wait<GameActionMessage>(m => m._action == (byte)GameAction.Police_Vote && m._stage == 132 && m._to0 == 255);
        // to0 1 elects Player2, and the other candidate's card goes.
        Push(s, GameAction.Police_Result, 136, to0: 1);
        Ok(s, Chat(s, "2号玩家当选警长") && Chat(s, "1号玩家弃票"));
        Ok(s, s.Until(() => !s.Shows("Player3/SheriffCard")));

        // Seat 1, the new sheriff, dies, which leads to the badge stage.
        Push(s, GameAction.Dead, 140, 1);
        To(s, St.PoliceHeres_N1, from: 1);
        Ok(s, Chat(s, "请移交警徽"));
        Push(s, GameAction.Police_Give, 144, 1); // the sheriff tears the badge up
        Ok(s, Chat(s, "2号玩家撕毁警徽"));
    }

    [Fact]
    public void DayResultSpeechesExileVoteHunterAndMarks()
    {
        // The engine is a werewolf here, which adds the self-destruct button to the day speeches.
        using var s = Game(Role.Werewolf, out var bots);
        To(s, St.Result_N1);
        // A death with no seat (255) reads as a peaceful night; from 2 is player 3, who gets the
        // out mark.
        Push(s, GameAction.Dead, 140);
        Ok(s, Chat(s, "昨天晚上平安夜"));
        Push(s, GameAction.Dead, 140, 2);
        Ok(s, Chat(s, "3号玩家出局") && s.Shows("CanvasGame/Player3/GameOut ["));
        To(s, St.LastWords_N1, from: 2);
        Ok(s, Chat(s, "3号玩家请留遗言"));
        To(s, St.Speak_D2, from: 0);
        // On its own speech the engine has both 结束发言 (end speech) and 自爆 (self-destruct).
        Ok(s, s.UntilShows("ButtonEnter1/Text [Text] \"结束发言\"") && s.Shows("\"自爆\""));
        Choose(s, "EnterButton1CB");
        // Ending the speech sends EndSpeak from seat 0, which the bots receive.
        bots[0].Wait<GameActionMessage>(m => m._action == (byte)GameAction.EndSpeak && m._from == 0);
        To(s, St.Speak_D2, from: 1);
        // On another player's speech only the self-destruct button is left.
        Ok(s, s.UntilShows("ButtonEnter2/Text [Text] \"自爆\"") && !s.Shows("结束发言"));
        Choose(s, "EnterButton2CB"); // the werewolf blows itself up
        Ok(s, Chat(s, "狼人自爆,1号玩家认狼"));

        To(s, (St)360); // the next day's vote
        // Player3 went out in the night, so it cannot be voted for.
        Ok(s, s.Until(() => Button(s, 4)) && !Button(s, 3));
        Choose(s, "Player2");
        Act(bots[1], GameAction.Vote, 360, 2, 0);
        bots[1].Wait<GameActionMessage>(m => m._action == (byte)GameAction.Vote && m._from == 0);
        // from 0 brings the tie between players 1 and 2 into the chat.
        To(s, (St)368, from: 0);
        Ok(s, Chat(s, "1号,2号票数相同"));
        To(s, (St)372); // one in the PK doesn't vote in it
        Ok(s, s.UntilShows("\"弃票\"") && !Button(s, 2));
        // The bot at seat 4 votes for 0-based seat 1, Player2, which the tally lists as 2号(1票)
        // with its voter 4号.
        Act(bots[2], GameAction.Vote, 372, 3, 1);
        To(s, (St)380);
        Ok(s, Chat(s, "4号玩家把票投给了2号玩家") && s.Shows("Content/Text(Clone) [Text] \"2号(1票) :  4号\""));
        // to0 1 is Player2; with to1 1 it is shown as an idiot who stays, and its role card turns
        // face up.
        Push(s, GameAction.VoteResult, 380, to0: 1, to1: 1);
        Ok(s, Chat(s, "2号玩家是个白痴，没有被放逐") && s.Shows("CanvasGame/Player2/RoleCard ["));
        Deal(s, 0, Role.Hunter);
        // Now a hunter, the engine dies (from 0) and may shoot: another head can be picked but not
        // its own, and the others are told to wait.
        Push(s, GameAction.Dead, 380, 0, 1);
        Ok(s, Chat(s, "你可以开枪带走一位玩家") && Chat(s, "请其他玩家等待技能发动"));
        Ok(s, s.Shows("\"不开枪\"") && Button(s, 4) && !Button(s, 1));
        Choose(s, "Player4");
        Ok(s, Chat(s, "1号玩家发动技能带走4号玩家"));
        // The marks land on the named heads: seat 3 is Player4, seat 1 is Player2.
        Push(s, GameAction.Offline, 380, 3, 1);
        Push(s, GameAction.Escape, 380, 1);
        Ok(s, s.UntilShows("CanvasGame/Player4/OffLine [") && s.UntilShows("CanvasGame/Player2/Escape ["));
    }

    [Fact]
    public void StagesCountDownWithTheJudgeAndSwitchTheMusic()
    {
        // Speeches last 2 seconds here, so a speech's countdown can be watched to its end.
        using var s = Game(Role.Villager, out var bots, speak: 2);
        var music = GameObject.Find("MusicManager").GetComponent<AudioSource>();
        To(s, St.Kill_N1);
        Ok(s, Chat(s, "天黑了") && Chat(s, "狼人出来，狼人请执行动作，狼人请注意统一意见"));
        // At night the clock counts down by whole seconds, 45 and then 44.
        Ok(s, s.UntilShows("ClockNumber [Text] \"45\"") && s.UntilShows("ClockNumber [Text] \"44\""));
        Assert.Equal("DarkNight", music.clip.name);
        To(s, St.Speak_D2, from: 0); // one's own speech, after the judge's words, for 2 seconds
        Ok(s, Chat(s, "天亮了") && Chat(s, "1号玩家请发言"));
        // The day's speech leaves the music source with no clip.
        Assert.Null(music.clip);
        // The end-speech button waits for the judge's words; it shows once the clock starts at the
        // speech length, 2.
        Assert.False(s.Shows("结束发言"));
        Ok(s, s.UntilShows("ClockNumber [Text] \"2\"") && s.Shows("结束发言"));
        // When the clock runs out on its own speech the engine sends Timeout from seat 0, and the
        // button goes.
        bots[0].Wait<GameActionMessage>(m => m._action == (byte)GameAction.Timeout && m._from == 0);
        Ok(s, s.Shows("ClockNumber [Text] \"0\"") && !s.Shows("结束发言"));
        To(s, (St)356, from: 1); // another's speech on day 2: its end is not one's own Timeout
        Ok(s, s.UntilShows("ClockNumber [Text] \"2\"") && s.UntilShows("ClockNumber [Text] \"0\""));
        To(s, (St)360);
        Ok(s, s.Until(() => Button(s, 2)));
        Choose(s, "Player2");
        bots[0].Wait<GameActionMessage>(m => m._action == (byte)GameAction.Vote && m._from == 0);
        // The check comes after the bot has received the engine's later vote, when the other
        // player's speech at stage 356 is long over.
        Assert.DoesNotContain(bots[0].Got, m => m is GameActionMessage a && a._action == (byte)GameAction.Timeout && a._stage == 356);
    }

    [Fact]
    public void CandidateQuitsAndTheDyingSheriffPassesTheBadge()
    {
        using var s = Game(Role.Villager, out var bots);
        To(s, St.PoliceJoin);
        Ok(s, s.UntilShows("\"上警\""));
        // Another player's join leaves the engine's own choice to run open.
        Act(bots[1], GameAction.Police_Join, 110, 2);
        s.Frames(5);
        Ok(s, s.Shows("\"上警\""));
        Choose(s, "EnterButton1CB"); // joins after another
        Ok(s, Chat(s, "成功报名上警"));
        // from 0 is the engine's own candidate speech, where it can end the speech or withdraw
        // (退警).
        To(s, St.PoliceSpeak, from: 0);
        Ok(s, Chat(s, "3号玩家上警") && s.Shows("CanvasGame/Player3/SheriffCard ["));
        bots[1].Wait<GameActionMessage>(m => m._action == (byte)GameAction.Police_Join && m._from == 0);
        Ok(s, s.UntilShows("ButtonEnter2/Text [Text] \"退警\""));
        Choose(s, "EnterButton1CB"); // "结束发言"
        bots[0].Wait<GameActionMessage>(m => m._action == (byte)GameAction.EndSpeak && m._from == 0);
        // Still a candidate during another's speech, the engine keeps the withdraw button.
        To(s, St.PoliceSpeak, from: 1);
        Ok(s, s.UntilShows("ButtonEnter2/Text [Text] \"退警\""));
        Choose(s, "EnterButton2CB");
        Ok(s, Chat(s, "1号玩家退警"));
        To(s, St.PoliceVote); // one who ran doesn't vote
        Ok(s, Chat(s, "现在开始警长投票，请抓紧时间"));
        s.Frames(5);
        Assert.DoesNotContain("/CtrlButton [", s.Show());

        // to0 0 elects the engine, and its own head gets the sheriff card.
        Push(s, GameAction.Police_Result, 124, to0: 0);
        Ok(s, Chat(s, "1号玩家当选警长") && s.UntilShows("CanvasGame/Player1/SheriffCard ["));
        Push(s, GameAction.Dead, 140, 0);
        To(s, St.PoliceHeres_N1, from: 0);
        // The dying sheriff may pass the badge (or choose 不飞警徽, not to) to another head, never its
        // own.
        Ok(s, s.UntilShows("\"不飞警徽\"") && Button(s, 3) && !Button(s, 1));
        Choose(s, "Player3");
        Ok(s, Chat(s, "1号玩家飞警徽给3号玩家") && s.UntilShows("CanvasGame/Player3/SheriffCard ["));
    }

    [Fact]
    public void SpentPotionsAndTheDeadGiveNoChoice()
    {
        using var s = Game(Role.Witch, out var bots);
        To(s, St.Witch_N1, to0: 1, to1: 1);
        // With no one fallen there is nothing to save, so only the no-action button shows.
        Ok(s, Chat(s, "今晚没有玩家倒下") && s.UntilShows("\"不操作\""));
        Assert.DoesNotContain("\"解救\"", s.Show());
        To(s, (St)280, from: 0, to0: 1, to1: 0); // killed on a later night: no saving oneself; the poison spent
        Ok(s, Chat(s, "1号玩家倒下了，若需要解救请点击下面的解救按钮") && Chat(s, "您的毒药已使用"));
        // The fallen player is the engine itself, so no save is offered, and with the poison spent
        // no head can be picked.
        Ok(s, s.UntilShows("\"不操作\"") && !s.Shows("\"解救\"") && !Button(s, 2));

        // Once the engine is out it gets neither head buttons nor enter buttons in the day vote.
        Push(s, GameAction.Dead, 340, 0);
        Ok(s, Chat(s, "1号玩家出局"));
        To(s, (St)360);
        Ok(s, Chat(s, "现在开始放逐投票，请抓紧时间"));
        s.Frames(5);
        Assert.DoesNotContain("/CtrlButton [", s.Show());
        Assert.DoesNotContain("CanvasGame/ButtonEnter", s.Show());
    }
}
