using System.Linq;
using Game.Client;
using Game.Client.Mono.Hall;
using Game.Client.Mono.Public;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The hall's dialogs (issue "Hall dialogs"), run as examples/Player runs them, against the server stand-in.
public class HallDialogsTests
{
    const string D = "CanvasDialog/", Info = D + "PersonalInfoDialogPrefab(Clone)";

    static Session Hall()
    {
        var s = new Session();
        s.Login();
        return s;
    }

    // Of same-named items in a list, the one whose text says name.
    static GameObject Item(Session s, string list, string name) =>
        s.Find(list).GetComponentsInChildren<Text>().First(t => t.text == name).transform.parent.gameObject;

    // The loading box a request opens (it shows itself only after a delay).
    static bool Loading(Session s) => s.Find("CanvasDialog").transform.Cast<Transform>().Any(t => t.name == "Loading(Clone)");

    static string Sprite(Session s, string path) => s.Find(path).GetComponent<Image>().sprite?.texture.name;

    [Fact]
    public void PersonalInfoShowsOwnAndOthersFollowsFansAndLeaves()
    {
        using var s = Hall();
        int me = DataRuntime.UserData._id;
        using var b = new Bot(s);
        b.Send(new UserFavoriteMessage { _action = 1, _toUserId = me });
        b.Wait<UserFavoriteMessage>();
        s.Server.Console("push MyPropUpdateMessage @" + me + " _propId=-5 _realCount=259200");
        s.Do("call CanvasHall HandleShowPersonalInfoDialog");
        Assert.True(s.UntilShows(Info + "/VIPDay [Text] \"3天\""), s.Show());
        foreach (string line in new[] { "/ID [Text] \"ID:" + me, "/Wallet/Gold [Text] \"2,000\"", "/Wallet/Diamond [Text] \"20\"",
            "/CharmCount [Text] \"魅力值：0\"", "/WinRatio [Text] \"总胜率：0.00%\"", "/GenderGroup/GenderMale [Toggle] on" })
            Assert.Contains(Info + line, s.Show());
        Assert.Equal("head101", Sprite(s, Info + "/Head"));
        s.Do("click " + Info + "/GenderGroup/GenderFemale");
        s.Do("call " + Info + " HandleChangeGender");
        Assert.True(s.Until(() => DataRuntime.UserData._sex == 0));

        s.Do("call " + Info + " HandleShowFansDialog");
        Assert.True(s.UntilShows("FansItemTemplate(Clone)/NickName [Text] \"" + b.User._nickname + "\""), s.Show());
        s.Do("call " + Info + " Close");
        Assert.True(s.Until(() => !s.Shows("ID:" + me)));
        s.Do("click " + D + "FansDialogPrefab(Clone)/FansItemTemplate(Clone)");
        Assert.True(s.UntilShows(Info + "/Attention/Text [Text] \"关注\""), s.Show());
        Assert.DoesNotContain("Wallet", s.Show());
        Assert.Equal(4, s.Find(Info + "/GiftList").transform.childCount);
        s.Do("call " + Info + " HandleAttention");
        Assert.True(s.UntilShows(Info + "/Attention/Text [Text] \"取消关注\""), s.Show());
        Assert.Contains(Info + "/OtherFansCount [Text] \"1\"", s.Show());
        s.Do("call " + Info + " HandleMyAttention");
        Assert.True(s.UntilShows("AttentionItemTemplate(Clone)/Sign [Text] \"ID:" + b.User._id + "\""), s.Show());
        s.Do("call " + Info + " HandleAttention");
        Assert.True(s.UntilShows(Info + "/OtherFansCount [Text] \"0\""), s.Show());
        Assert.False(s.Shows("AttentionItemTemplate(Clone)"));
        s.Do("call " + Info + " HandleFollow");
        Assert.True(Loading(s));
        Assert.True(s.Until(() => !Loading(s)));

        s.Do("call " + Info + " Close");
        Assert.True(s.Until(() => !s.Shows(Info)));
        s.Do("call CanvasHall HandleShowPersonalInfoDialog");
        s.Until(() => s.Shows(Info));
        s.Do("call " + Info + " HandleExit");
        Assert.True(s.Until(() => s.Shows("CanvasWelcome/Version")), s.Show());
    }

    [Fact]
    public void ChangeNameBuysTheCardCutsTheNameAndShowsIt()
    {
        using var s = Hall();
        s.Do("call CanvasHall HandleChangeName");
        Assert.True(s.UntilShows("是否花费<color=red>100金币</color>购买改名卡"), s.Show());
        s.Do("call " + D + "MessageDialog(Clone) HandleConfirm");
        const string dialog = D + "ChangeNameDialogPrefab(Clone)";
        Assert.True(s.UntilShows(dialog));
        s.Do("type " + dialog + "/NewName 一二三四五六七八");
        s.Do("call " + dialog + " HandleValueChange");
        Assert.Contains(dialog + "/NewName [InputField] \"一二三四五六七\"", s.Show());
        s.Do("call " + dialog + " HandleConfirm");
        Assert.True(s.UntilShows("CanvasHall/NickName [Text] \"一二三四五六七\""), s.Show());
        Assert.Contains("CanvasHall/GoldNum [Text] \"1,900\"", s.Show());
        Assert.False(DataRuntime.MyBagMap.ContainsKey(201));
    }

    [Fact]
    public void ChangeNameWithACardOrWithoutMoney()
    {
        using var s = Hall();
        const string dialog = D + "ChangeNameDialogPrefab(Clone)";
        DataRuntime.SendMessage(new GoodsBuyMessage { _goodsId = 201, _count = 1 });
        Assert.True(s.Until(() => DataRuntime.MyBagMap.ContainsKey(201)));
        s.Do("call CanvasHall HandleChangeName");
        Assert.True(s.UntilShows(dialog + "/CardNum [Text] \"X 1\""), s.Show());
        s.Do("type " + dialog + "/NewName");
        s.Do("call " + dialog + " HandleConfirm");
        Assert.True(s.UntilShows("\"昵称不能为空\""), s.Show());

        s.Server.Console("push MyPropUpdateMessage _propId=201 _realCount=0");
        s.Server.Console("push MyPropUpdateMessage _propId=-1 _realCount=50");
        Assert.True(s.UntilShows("CanvasHall/GoldNum [Text] \"50\""));
        s.Do("call CanvasHall HandleChangeName");
        Assert.True(s.UntilShows(D + "MessageDialog(Clone)/Content [Text] \"您的金币不足\""), s.Show());
        s.Do("call " + D + "MessageDialog(Clone) HandleConfirm");
        Assert.True(s.UntilShows(D + "ShopDialog(Clone)"), s.Show());
    }

    [Fact]
    public void ChangeHeadSkinAndTitleAreSavedAndShown()
    {
        using var s = Hall();
        DataRuntime.SendMessage(new GoodsBuyMessage { _goodsId = 102, _count = 1 });
        DataRuntime.SendMessage(new GoodsBuyMessage { _goodsId = 152, _count = 1 });
        Assert.True(s.Until(() => DataRuntime.MyBagMap.ContainsKey(102) && DataRuntime.MyBagMap.ContainsKey(152)));
        s.Do("call CanvasHall ShowChangeHeadDialog");
        Assert.True(s.Until(() => s.Shows("ChangeHeadDialogPregab(Clone)/HeadContent/ItemTemplate(Clone)")));
        s.Find(D + "ChangeHeadDialogPregab(Clone)/HeadContent").GetComponentsInChildren<HeadItem>().First(h => h.HeadIndex == 102).OnPointerClick(null);
        Assert.True(s.Until(() => Sprite(s, "CanvasHall/HeadImg") == "head102"));

        s.Do("call CanvasHall HandleShowPersonalInfoDialog");
        s.Until(() => s.Shows(Info));
        s.Do("call " + Info + " HandleShowChangeSkinDialog");
        Assert.True(s.UntilShows(D + "ChangeSkinDialogPrefab(Clone)/Content/ItemTemplate(Clone)"));
        s.Do("click " + D + "ChangeSkinDialogPrefab(Clone)/Content/ItemTemplate(Clone)");
        Assert.True(s.Until(() => Sprite(s, Info + "/Skin") == "skin152"), s.Show());

        s.Do("call " + Info + " HandleShowTitleDialog");
        Assert.True(s.UntilShows(D + "TitleDialogPrefab(Clone)/Content/ListTemplate(Clone)/102"));
        s.Do("click " + D + "TitleDialogPrefab(Clone)/Content/ListTemplate(Clone)/102");
        Assert.False(Loading(s));
        s.Do("click " + D + "TitleDialogPrefab(Clone)/Content/ListTemplate(Clone)/101");
        Assert.True(s.UntilShows(Info + "/Achievement"), s.Show());
        Assert.Equal("t101", Sprite(s, Info + "/Achievement"));
        Assert.Equal(101, DataRuntime.UserData._titleIndex);
    }

    [Fact]
    public void ShopBuysAndMarksTheBoughtHead()
    {
        using var s = Hall();
        s.Do("call CanvasHall HandleShowShopDialog");
        const string shop = D + "ShopDialog(Clone)/", heads = shop + "HeadImgContent";
        Assert.True(s.UntilShows(heads + "/HeadItemTemplate(Clone)/NameText [Text] \"狼人头像\""), s.Show());
        Assert.Contains(shop + "SkinContent/SkinItemTemplate(Clone)/PriceText [Text] \"800\"", s.Show());
        Assert.Contains(shop + "PropListContent/PropItemTemplate(Clone)/NameText [Text] \"改名卡\"", s.Show());
        GameObject head = Item(s, heads, "狼人头像");
        head.SendMessage("HandleBuy");
        Assert.True(s.UntilShows("确定购买狼人头像"));
        s.Do("call " + D + "MessageDialog(Clone) HandleConfirm");
        Assert.True(s.UntilShows("成功购买<color='yellow'>狼人头像</color>"), s.Show());
        Assert.True(s.UntilShows(shop + "GoldNum [Text] \"1500\""), s.Show());
        Assert.Contains("CanvasHall/GoldNum [Text] \"1,500\"", s.Show());
        Assert.True(head.transform.Find("HasBuy").gameObject.activeSelf);
        Assert.False(head.transform.Find("BtnBuy").gameObject.activeSelf);

        s.Server.Console("push MyPropUpdateMessage _propId=-2 _realCount=5");
        Assert.True(s.UntilShows(shop + "DiamonNum [Text] \"5\""));
        Item(s, heads, "女巫头像").SendMessage("HandleBuy");
        Assert.True(s.UntilShows(D + "MessageDialog(Clone)/Content [Text] \"您的钻石不足\""), s.Show());
    }

    [Fact]
    public void DiamondShopIsUnpaidAndAddsNothing()
    {
        using var s = Hall();
        s.Do("call CanvasHall HandleShowPurchaseDialog");
        const string items = D + "RMBShopDialogPrefab(Clone)/PropListContent";
        Assert.True(s.UntilShows(items + "/PropItemTemplate(Clone)/PriceText [Text] \"128元\""), s.Show());
        Item(s, items, "1280钻石").SendMessage("HandleBuy");
        Assert.True(s.UntilShows(D + "MessageDialog(Clone)/Content [Text] \"购买1280钻石失败，未支付\""), s.Show());
        Assert.Equal(20, DataRuntime.UserData._diamond);
        Assert.True(s.Until(() => !Loading(s)));
    }

    [Fact]
    public void BagUsesPropsUntilTheyGo()
    {
        using var s = Hall();
        DataRuntime.SendMessage(new GoodsBuyMessage { _goodsId = 202, _count = 2 });
        Assert.True(s.Until(() => DataRuntime.MyBagMap.ContainsKey(202)));
        s.Do("call CanvasHall HandleShowBagDialog");
        const string item = D + "BagDialogPrefab(Clone)/ItemContent/ItemTemplate(Clone)";
        Assert.True(s.UntilShows(item + "/PropNum [Text] \"X2\""), s.Show());
        Assert.Contains(item + "/Name [Text] \"经验卡\"", s.Show());
        Assert.Single(s.Find(D + "BagDialogPrefab(Clone)/ItemContent").transform.Cast<Transform>());
        for (int left = 1; left >= 0; left--)
        {
            s.Do("call " + item + " HandleUse");
            Assert.True(s.UntilShows("确定使用经验卡"));
            s.Do("call " + D + "MessageDialog(Clone) HandleConfirm");
            Assert.True(s.Until(() => left > 0 ? s.Shows(item + "/PropNum [Text] \"X1\"") : !s.Shows(item)), s.Show());
        }
    }

    [Fact]
    public void CheckInOnlyOnTodayOnce()
    {
        using var s = Hall();
        const string dialog = D + "CheckInDialogPrefab(Clone)";
        Assert.True(s.UntilShows(dialog + "/DayItem6/GiftName [Text] \"1000金币\""), s.Show());
        Assert.Contains(dialog + "/DayItem2/GiftName [Text] \"1经验卡\"", s.Show());
        Assert.Contains(dialog + "/DayItem0/Today", s.Show());
        Assert.DoesNotContain(dialog + "/DayItem1/Today", s.Show());
        Assert.False(Loading(s));
        s.Do("call " + dialog + " HandleCheckIn 2");
        Assert.False(Loading(s));
        s.Do("call " + dialog + " HandleCheckIn 1");
        Assert.True(s.UntilShows(D + "MessageDialog(Clone)/Content [Text] \"签到成功\""), s.Show());
        Assert.True(s.UntilShows("CanvasHall/GoldNum [Text] \"2,100\""), s.Show());
        Assert.True(s.Until(() => !s.Shows(dialog)));

        s.Do("call CanvasHall HandleShowCheckInDialog");
        Assert.True(s.UntilShows(dialog + "/DayItem0/HasCheck"), s.Show());
        s.Do("call " + dialog + " HandleCheckIn 1");
        Assert.False(Loading(s));
    }

    [Fact]
    public void FeedbackIsSentKeptAndShownAgain()
    {
        using var s = Hall();
        const string dialog = D + "FeedbackPre(Clone)";
        s.Do("call CanvasHall HandleShowMenu");
        s.Until(() => s.Shows("MenuDialogPrefab(Clone)"));
        s.Do("call " + D + "MenuDialogPrefab(Clone) ButtonCB5");
        Assert.True(s.UntilShows(dialog + "/NonFeedback"), s.Show());
        s.Do("type " + dialog + "/FeedbackInput 太卡了");
        s.Do("call " + dialog + " HandleSend");
        Assert.True(s.UntilShows("至少输入10个字符"));
        s.Do("type " + dialog + "/FeedbackInput 夜里发言的时候声音有点卡顿");
        s.Do("call " + dialog + " HandleSend");
        string shown = "反馈内容：</color>\\n<color='#5f5051'>夜里发言的时候声音有点卡顿</color>\\n<color='#7c0309'>回复：";
        Assert.True(s.UntilShows(shown), s.Show());
        Assert.Equal(2, LocalStorage.GetHistoryFeedback().Count);

        s.Do("call " + dialog + " Close");
        Assert.True(s.Until(() => !s.Shows(dialog)));
        s.Do("call CanvasHall HandleShowMenu");
        s.Until(() => s.Shows("MenuDialogPrefab(Clone)/MenuBox"));
        s.Do("call " + D + "MenuDialogPrefab(Clone) ButtonCB5");
        Assert.True(s.UntilShows(shown), s.Show());
        Assert.DoesNotContain(dialog + "/NonFeedback", s.Show());
    }

    [Fact]
    public void SettingsAreSavedAndAppliedAndAboutShowsTheContacts()
    {
        using var s = Hall();
        AudioSource music = GameObject.Find("MusicManager").GetComponent<AudioSource>();
        music.clip = AudioClip.Create("Hall", 44100 * 600, 1, 44100, false);
        const string dialog = D + "SettingDialogPrefab(Clone)";
        foreach (bool on in new[] { false, true })
        {
            s.Do("call CanvasHall HandleShowSettingDialog");
            s.Frames(1);
            Assert.Contains(dialog + "/Music [Toggle] " + (on ? "off" : "on"), s.Show());
            foreach (string toggle in new[] { "Music", "Audio", "Enter", "Sit", "Speak" })
                s.Do("click " + dialog + "/" + toggle);
            s.Do("call " + dialog + " HandleConfirm");
            Assert.True(s.Until(() => !s.Shows(dialog)));
            Assert.Equal(on, music.isPlaying);
            Assert.All(new[] { LocalStorage.IsMusicOpen, LocalStorage.IsAudioOpen, LocalStorage.ShowEnterMessage, LocalStorage.ShowSitMessage, LocalStorage.ShowSpeakMessage }, v => Assert.Equal(on, v));
            Assert.Contains("OpenAudio\t" + (on ? 1 : 0), System.IO.File.ReadAllText(s.Prefs));
        }

        s.Do("call CanvasHall HandleShowMenu");
        s.Until(() => s.Shows("MenuDialogPrefab(Clone)/MenuBox"));
        s.Do("call " + D + "MenuDialogPrefab(Clone) ButtonCB6");
        Assert.True(s.UntilShows(D + "AboutPre(Clone)/Version [Text] \"版本号：" + Application.version + "\""), s.Show());
        Assert.Contains(D + "AboutPre(Clone)/Phone [Text] \"客服电话：400-000-0000\"", s.Show());
        Assert.Contains(D + "AboutPre(Clone)/QQ [Text] \"客服QQ：10000\"", s.Show());
    }
}
