/*
 * Drives the hall's dialogs through a logged-in Session, as a player would. Each test issues
 * Session.Do commands ("call", "click", "type") or sends component messages, then waits for the
 * redrawn screen with See, Gone or Until. It checks the text dump from Show, DataRuntime state or
 * LocalStorage. Setup that the UI would take several steps to reach is done directly: goods are
 * bought through DataRuntime.SendMessage, and prop counts, VIP time or sign-in days are pushed
 * with s.Server.Console. The asserts rely on the account's starting values: 2,000 gold, 20
 * diamonds and head101.
 */
using System.Linq;
using Game.Client;
using Game.Client.Mono.Public;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The hall's dialogs (issue "Hall dialogs"), run as examples/Player runs them, against the server stand-in.
public class HallDialogsTests
{
    /// <summary>
    /// D prefixes every dialog path. Confirm presses confirm on whichever MessageDialog is open,
    /// and tests use it after each buy, use or warning prompt.
    /// </summary>
    const string D = "CanvasDialog/", Info = D + "PersonalInfoDialogPrefab(Clone)", Confirm = "call " + D + "MessageDialog(Clone) HandleConfirm";

    /// <summary>
    /// Hall returns a session that has already logged in, so each test starts in the hall with the
    /// starting wallet. Callers own it and dispose it with using.
    /// </summary>
    static Session Hall()
    {
        var s = new Session();
        s.Login();
        return s;
    }

    /// <summary>
    /// See waits until the text appears in the dump, and Gone waits until it leaves. On timeout the
    /// assert message is the whole current dump from Show, so a failure shows the screen as it was.
    /// </summary>
    static void See(Session s, string text) => Assert.True(s.UntilShows(text), s.Show());
    static void Gone(Session s, string text) => Assert.True(s.Until(() => !s.Shows(text)), s.Show());

    // Bought as the shop buys, to set a test up.
    static void Buy(Session s, int goods, short count = 1)
    {
        // The message goes straight to the server without opening the shop, and the shop's price
        // is still paid.
        DataRuntime.SendMessage(new GoodsBuyMessage { _goodsId = goods, _count = count });
        // The wait only checks that the bag map holds the id, not the count, so a count above 1 is
        // trusted to arrive in the same reply.
        Assert.True(s.Until(() => DataRuntime.MyBagMap.ContainsKey(goods)));
    }

    // Of same-named items in a list, the one whose text says name.
    static GameObject Item(Session s, string list, string name) =>
        s.Find(list).GetComponentsInChildren<Text>().First(t => t.text == name).transform.parent.gameObject;

    // The loading box a request opens (it shows itself only after a delay).
    static string Sprite(Session s, string path) => s.Find(path).GetComponent<Image>().sprite?.texture.name;

    /// <summary>
    /// Walks through one's own profile, a fan's profile, follow and unfollow, and leaving to the
    /// welcome screen, in a fixed order where each step builds on the state of the last.
    /// </summary>
    [Fact]
    public void PersonalInfoShowsOwnAndOthersFollowsFansAndLeaves()
    {
        using var s = Hall();
        int me = DataRuntime.UserData._id;
        using var b = new Bot(s);
        // Action 1 is a follow. Waiting for the echo makes sure the player has one fan before the
        // dialog opens.
        b.Send(new UserFavoriteMessage { _action = 1, _toUserId = me });
        b.Wait<UserFavoriteMessage>();
        b.Send(new InteractionMessage { _to = me, _propId = 301, _count = 1 }); // a flower: charm for the one who gets it
        b.Wait<InteractionMessage>();
        // 259200 seconds is 3 × 86400, which the dialog shows as 3天 in the next check.
        s.Server.Console("push MyPropUpdateMessage @" + me + " _propId=-5 _realCount=259200");
        s.Do("call CanvasHall HandleShowPersonalInfoDialog");
        See(s, Info + "/VIPDay [Text] \"3天\"");
        See(s, Info + "/CharmCount [Text] \"魅力值：1\"");
        // These lines are already drawn once the charm line has shown, so a plain Contains on the
        // dump is enough.
        foreach (string line in new[] { "/ID [Text] \"ID:" + me, "/Wallet/Gold [Text] \"2,000\"", "/Wallet/Diamond [Text] \"20\"",
            "/WinRatio [Text] \"总胜率：0.00%\"", "/GenderGroup/GenderMale [Toggle] on" })
            Assert.Contains(Info + line, s.Show());
        Assert.Equal("head101", Sprite(s, Info + "/Head"));
        // The toggle only changes the screen; HandleChangeGender sends the choice, and _sex turns
        // 0 only after the server's reply.
        s.Do("click " + Info + "/GenderGroup/GenderFemale");
        s.Do("call " + Info + " HandleChangeGender");
        Assert.True(s.Until(() => DataRuntime.UserData._sex == 0));

        s.Do("call " + Info + " HandleShowFansDialog");
        See(s, "FansItemTemplate(Clone)/NickName [Text] \"" + b.User._nickname + "\"");
        // Closing the info dialog leaves the fans dialog open underneath, so its fan item can be
        // clicked next.
        s.Do("call " + Info + " Close");
        Gone(s, "ID:" + me);
        s.Do("click " + D + "FansDialogPrefab(Clone)/FansItemTemplate(Clone)");
        See(s, Info + "/Attention/Text [Text] \"关注\"");
        // Another player's profile has no wallet, and its gift list holds 4 entries.
        Assert.DoesNotContain("Wallet", s.Show());
        Assert.Equal(4, s.Find(Info + "/GiftList").transform.childCount);
        // Following flips the button text and raises the shown fan count from 0 to 1.
        s.Do("call " + Info + " HandleAttention");
        See(s, Info + "/Attention/Text [Text] \"取消关注\"");
        Assert.Contains(Info + "/OtherFansCount [Text] \"1\"", s.Show());
        s.Do("call " + Info + " HandleMyAttention");
        See(s, "AttentionItemTemplate(Clone)/Sign [Text] \"ID:" + b.User._id + "\"");
        string printed = Session.Printed(() => // a follow of one whose data hasn't come: no item and no error until it comes
        {
            s.Server.Console($"push UserFavoriteMessage _fromUserId={me} _toUserId=99 _action=1");
            Assert.True(s.Until(() => DataRuntime.UserFavoriteList.Contains(99)));
        });
        Assert.DoesNotContain("Exception", printed);
        // A second HandleAttention unfollows: the count goes back to 0, and the bot's item also
        // leaves the attention list.
        s.Do("call " + Info + " HandleAttention");
        See(s, Info + "/OtherFansCount [Text] \"0\"");
        Assert.False(s.Shows("AttentionItemTemplate(Clone)"));
        s.Do("call " + Info + " HandleFollow");
        // The loading box must be up right after the call and must close again once the reply
        // comes.
        Assert.True(s.Loading());
        Assert.True(s.Until(() => !s.Loading()));

        s.Do("call " + Info + " Close");
        Gone(s, Info);
        s.Do("call CanvasHall HandleShowPersonalInfoDialog");
        See(s, Info);
        // HandleExit leaves the hall; reaching CanvasWelcome shows the way back to the welcome
        // screen.
        s.Do("call " + Info + " HandleExit");
        See(s, "CanvasWelcome/Version");
    }

    [Fact]
    public void ChangeNameBuysTheCardCutsTheNameAndShowsIt()
    {
        using var s = Hall();
        // With no rename card in the bag, asking to rename first offers to buy one for 100 gold.
        s.Do("call CanvasHall HandleChangeName");
        See(s, "是否花费<color=red>100金币</color>购买改名卡");
        s.Do(Confirm);
        const string dialog = D + "ChangeNameDialogPrefab(Clone)";
        See(s, dialog + "/CardNum [Text] \"X 1\""); // once the bought card has come
        // Eight characters are typed; HandleValueChange cuts the field to seven, as the next check
        // shows.
        s.Do("type " + dialog + "/NewName 一二三四五六七八");
        s.Do("call " + dialog + " HandleValueChange");
        Assert.Contains(dialog + "/NewName [InputField] \"一二三四五六七\"", s.Show());
        s.Do("call " + dialog + " HandleConfirm");
        See(s, "CanvasHall/NickName [Text] \"一二三四五六七\"");
        // Gold 2,000 − 100 for the card = 1,900, and renaming uses the card up, so 201 leaves the
        // bag.
        Assert.Contains("CanvasHall/GoldNum [Text] \"1,900\"", s.Show());
        Assert.False(DataRuntime.MyBagMap.ContainsKey(201));
    }

    [Fact]
    public void ChangeNameWithACardOrWithoutMoney()
    {
        using var s = Hall();
        const string dialog = D + "ChangeNameDialogPrefab(Clone)";
        // Owning card 201 opens the rename dialog directly, with no buy prompt.
        Buy(s, 201);
        s.Do("call CanvasHall HandleChangeName");
        See(s, dialog + "/CardNum [Text] \"X 1\"");
        // Typing nothing clears the field, and confirming an empty name shows the error without
        // sending.
        s.Do("type " + dialog + "/NewName");
        s.Do("call " + dialog + " HandleConfirm");
        See(s, "\"昵称不能为空\"");

        // The card count goes to 0 and gold to 50, below the card's 100, so the next rename
        // attempt reports too little gold.
        s.Server.Console("push MyPropUpdateMessage _propId=201 _realCount=0");
        s.Server.Console("push MyPropUpdateMessage _propId=-1 _realCount=50");
        See(s, "CanvasHall/GoldNum [Text] \"50\"");
        s.Do("call CanvasHall HandleChangeName");
        See(s, D + "MessageDialog(Clone)/Content [Text] \"您的金币不足\"");
        // Confirming the too-little-gold message opens the shop.
        s.Do(Confirm);
        See(s, D + "ShopDialog(Clone)");
    }

    [Fact]
    public void ChangeHeadSkinAndTitleAreSavedAndShown()
    {
        using var s = Hall();
        // Head 102 and skin 152 are bought first so the head and skin lists have something to
        // choose.
        Buy(s, 102);
        Buy(s, 152);
        s.Do("call CanvasHall ShowChangeHeadDialog");
        See(s, "ChangeHeadDialogPregab(Clone)/HeadContent/ItemTemplate(Clone)");
        s.Do("click " + D + "ChangeHeadDialogPregab(Clone)/HeadContent/ItemTemplate(Clone)#2"); // the second head: 102
        // The hall's head image changes only after the server accepts the choice, hence the wait.
        Assert.True(s.Until(() => Sprite(s, "CanvasHall/HeadImg") == "head102"));

        s.Do("call CanvasHall HandleShowPersonalInfoDialog");
        See(s, Info);
        s.Do("call " + Info + " HandleShowChangeSkinDialog");
        See(s, D + "ChangeSkinDialogPrefab(Clone)/Content/ItemTemplate(Clone)");
        s.Do("click " + D + "ChangeSkinDialogPrefab(Clone)/Content/ItemTemplate(Clone)");
        Assert.True(s.Until(() => Sprite(s, Info + "/Skin") == "skin152"), s.Show());

        s.Do("call " + Info + " HandleShowTitleDialog");
        See(s, D + "TitleDialogPrefab(Clone)/Content/ListTemplate(Clone)/102");
        // Clicking title 102 starts no request, which the absent loading box shows; only 101 is
        // then saved and drawn.
        s.Do("click " + D + "TitleDialogPrefab(Clone)/Content/ListTemplate(Clone)/102");
        Assert.False(s.Loading());
        s.Do("click " + D + "TitleDialogPrefab(Clone)/Content/ListTemplate(Clone)/101");
        See(s, Info + "/Achievement");
        Assert.Equal("t101", Sprite(s, Info + "/Achievement"));
        Assert.Equal(101, DataRuntime.UserData._titleIndex);
    }

    [Fact]
    public void ShopBuysAndMarksTheBoughtHead()
    {
        using var s = Hall();
        s.Do("call CanvasHall HandleShowShopDialog");
        const string shop = D + "ShopDialog(Clone)/", heads = shop + "HeadImgContent";
        See(s, heads + "/HeadItemTemplate(Clone)/NameText [Text] \"狼人头像\"");
        Assert.Contains(shop + "SkinContent/SkinItemTemplate(Clone)/PriceText [Text] \"800\"", s.Show());
        Assert.Contains(shop + "PropListContent/PropItemTemplate(Clone)/NameText [Text] \"改名卡\"", s.Show());
        GameObject head = Item(s, heads, "狼人头像");
        // HandleBuy is sent to the chosen item's object, as its buy button would.
        head.SendMessage("HandleBuy");
        See(s, "确定购买狼人头像");
        s.Do(Confirm);
        See(s, "成功购买<color='yellow'>狼人头像</color>");
        // 2,000 − 1,500 = 500 left. The shop prints the number bare, while the hall uses a
        // thousands separator.
        See(s, shop + "GoldNum [Text] \"1500\"");
        Assert.Contains("CanvasHall/GoldNum [Text] \"1,500\"", s.Show());
        // A bought item swaps its buy button for the bought mark on that same list item.
        Assert.True(head.transform.Find("HasBuy").gameObject.activeSelf);
        Assert.False(head.transform.Find("BtnBuy").gameObject.activeSelf);

        // Diamonds are set to 5, too few for the next head, so buying it shows the
        // too-few-diamonds message.
        s.Server.Console("push MyPropUpdateMessage _propId=-2 _realCount=5");
        See(s, shop + "DiamonNum [Text] \"5\"");
        Item(s, heads, "女巫头像").SendMessage("HandleBuy");
        See(s, D + "MessageDialog(Clone)/Content [Text] \"您的钻石不足\"");
    }

    [Fact]
    public void DiamondShopIsUnpaidAndAddsNothing()
    {
        using var s = Hall();
        s.Do("call CanvasHall HandleShowPurchaseDialog");
        const string items = D + "RMBShopDialogPrefab(Clone)/PropListContent";
        See(s, items + "/PropItemTemplate(Clone)#2/PriceText [Text] \"128元\"");
        // A paid item reports that it was not paid, and the diamond count stays at the starting
        // 20.
        Item(s, items, "1280钻石").SendMessage("HandleBuy");
        See(s, D + "MessageDialog(Clone)/Content [Text] \"购买1280钻石失败，未支付\"");
        Assert.Equal(20, DataRuntime.UserData._diamond);
        Assert.True(s.Until(() => !s.Loading()));
    }

    [Fact]
    public void BagUsesPropsUntilTheyGo()
    {
        using var s = Hall();
        // Two experience cards make one bag entry showing X2, and the loop below uses them one at
        // a time.
        Buy(s, 202, 2);
        s.Do("call CanvasHall HandleShowBagDialog");
        const string item = D + "BagDialogPrefab(Clone)/ItemContent/ItemTemplate(Clone)";
        See(s, item + "/PropNum [Text] \"X2\"");
        Assert.Contains(item + "/Name [Text] \"经验卡\"", s.Show());
        Assert.Single(s.Find(D + "BagDialogPrefab(Clone)/ItemContent").transform.Cast<Transform>());
        // left is the count after each use. The first round waits for X1; the last round waits for
        // the item to leave the bag.
        for (int left = 1; left >= 0; left--)
        {
            s.Do("call " + item + " HandleUse");
            See(s, "确定使用经验卡");
            s.Do(Confirm);
            Assert.True(s.Until(() => left > 0 ? s.Shows(item + "/PropNum [Text] \"X1\"") : !s.Shows(item)), s.Show());
        }
    }

    [Fact]
    public void CheckInOnlyOnTodayOnce()
    {
        using var s = Hall();
        const string dialog = D + "CheckInDialogPrefab(Clone)";
        // The check-in dialog opens on its own after login, and day 0 is marked as today.
        See(s, dialog + "/DayItem6/GiftName [Text] \"1000金币\"");
        Assert.Contains(dialog + "/DayItem2/GiftName [Text] \"1经验卡\"", s.Show());
        Assert.Contains(dialog + "/DayItem0/Today", s.Show());
        Assert.DoesNotContain(dialog + "/DayItem1/Today", s.Show());
        Assert.False(s.Loading());
        // Argument 2 is not today's day, so no request starts; argument 1 is today's and succeeds.
        s.Do("call " + dialog + " HandleCheckIn 2");
        Assert.False(s.Loading());
        s.Do("call " + dialog + " HandleCheckIn 1");
        See(s, D + "MessageDialog(Clone)/Content [Text] \"签到成功\"");
        // Check-in pays 100 gold, 2,000 → 2,100, and the dialog closes itself.
        See(s, "CanvasHall/GoldNum [Text] \"2,100\"");
        Gone(s, dialog);

        s.Do("call CanvasHall HandleShowCheckInDialog");
        See(s, dialog + "/DayItem0/HasCheck");
        // Today is already checked, so a second check-in starts no request.
        s.Do("call " + dialog + " HandleCheckIn 1");
        Assert.False(s.Loading());

        s.Server.Console("push SignMessage _continueDays=3"); // the server's count: three days in a row, not yet today
        s.Do("call " + dialog + " Close");
        Gone(s, dialog);
        s.Do("call CanvasHall HandleShowCheckInDialog");
        // After three days in a row, today moves to day item 3, and day item 2 shows as checked.
        See(s, dialog + "/DayItem3/Today");
        Assert.Contains(dialog + "/DayItem2/HasCheck", s.Show());
    }

    [Fact]
    public void FeedbackIsSentKeptAndShownAgain()
    {
        using var s = Hall();
        const string dialog = D + "FeedbackPre(Clone)";
        s.Do("call CanvasHall HandleShowMenu");
        See(s, "MenuDialogPrefab(Clone)");
        // ButtonCB5 on the menu opens the feedback dialog, which shows the no-feedback placeholder
        // while there is no history.
        s.Do("call " + D + "MenuDialogPrefab(Clone) ButtonCB5");
        See(s, dialog + "/NonFeedback");
        // Three characters are under the 10-character minimum, so nothing is sent; the next text
        // has 13 characters.
        s.Do("type " + dialog + "/FeedbackInput 太卡了");
        s.Do("call " + dialog + " HandleSend");
        See(s, "至少输入10个字符");
        s.Do("type " + dialog + "/FeedbackInput 夜里发言的时候声音有点卡顿");
        s.Do("call " + dialog + " HandleSend");
        // The dump writes line breaks as \n, so the expected text spells them out.
        string shown = "反馈内容：</color>\\n<color='#5f5051'>夜里发言的时候声音有点卡顿</color>\\n<color='#7c0309'>回复：";
        See(s, shown);
        Assert.Equal(2, LocalStorage.GetHistoryFeedback().Count);

        s.Do("call " + dialog + " Close");
        Gone(s, dialog);
        s.Do("call CanvasHall HandleShowMenu");
        See(s, "MenuDialogPrefab(Clone)/MenuBox");
        s.Do("call " + D + "MenuDialogPrefab(Clone) ButtonCB5");
        // Reopening reads the kept history, so the sent text returns and the placeholder stays
        // hidden.
        See(s, shown);
        Assert.DoesNotContain(dialog + "/NonFeedback", s.Show());
    }

    [Fact]
    public void SettingsAreSavedAndAppliedAndAboutShowsTheContacts()
    {
        using var s = Hall();
        AudioSource music = GameObject.Find("MusicManager").GetComponent<AudioSource>();
        // A 600-second mono clip at 44100 Hz gives the music source something to play, so
        // isPlaying reflects the setting.
        music.clip = AudioClip.Create("Hall", 44100 * 600, 1, 44100, false);
        const string dialog = D + "SettingDialogPrefab(Clone)";
        // All five toggles start on. The first round clicks them all off and checks false; the
        // second clicks them back on and checks true.
        foreach (bool on in new[] { false, true })
        {
            s.Do("call CanvasHall HandleShowSettingDialog");
            // One frame lets the dialog draw the stored settings before the Music toggle is read.
            s.Frames(1);
            Assert.Contains(dialog + "/Music [Toggle] " + (on ? "off" : "on"), s.Show());
            foreach (string toggle in new[] { "Music", "Audio", "Enter", "Sit", "Speak" })
                s.Do("click " + dialog + "/" + toggle);
            s.Do("call " + dialog + " HandleConfirm");
            Gone(s, dialog);
            Assert.Equal(on, music.isPlaying);
            Assert.All(new[] { LocalStorage.IsMusicOpen, LocalStorage.IsAudioOpen, LocalStorage.ShowEnterMessage, LocalStorage.ShowSitMessage, LocalStorage.ShowSpeakMessage }, v => Assert.Equal(on, v));
            // Saved prefs are checked on disk, not only in LocalStorage.
            Assert.Contains("OpenAudio\t" + (on ? 1 : 0), System.IO.File.ReadAllText(s.Prefs));
        }

        s.Do("call CanvasHall HandleShowMenu");
        See(s, "MenuDialogPrefab(Clone)/MenuBox");
        // ButtonCB6 opens the About dialog, whose version line comes from Application.version.
        s.Do("call " + D + "MenuDialogPrefab(Clone) ButtonCB6");
        See(s, D + "AboutPre(Clone)/Version [Text] \"版本号：" + Application.version + "\"");
        Assert.Contains(D + "AboutPre(Clone)/Phone [Text] \"客服电话：400-000-0000\"", s.Show());
        Assert.Contains(D + "AboutPre(Clone)/QQ [Text] \"客服QQ：10000\"", s.Show());
    }
}
