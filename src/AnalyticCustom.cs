/*
 * Sends player-action analytics as Unity Analytics custom events. Each event carries a one-entry
 * dictionary and goes to Analytics.CustomEvent under a fixed or computed event name. Setting and
 * PersonalDialogBtnClick can send two events under one name in a single call. Several event names
 * embed an id divided by ten. QuickBuy, CreateTable, CreateTableBtnClick and TableItemBtn first
 * look the id up in DataRuntime maps and send nothing when it is missing. No method checks the
 * result of CustomEvent, so a rejected event goes unnoticed by callers.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

static class AnalyticCustom
{
    #region 商城

    //买道具
    public static void GoodsBuy(GoodsData goodsData,string process)
    {
        var goodsType = string.Empty;
        switch (goodsData._type)
        {
            case 1:
                goodsType = "常用道具";
                break;
            case 2:
                goodsType = "头像";
                break;
            case 3:
                goodsType = "皮肤";
                break;
        }
        // Division binds before concatenation, so the id is divided as an int first. For example,
        // _id 1023 with _type 2 gives 1023/10 = 102 and the event name "商城/头像102". The goods name
        // then becomes the parameter key and process its value.
        var name = "商城/" + goodsType + goodsData._id/10;
        var dic = new Dictionary<string, object>();
        dic.Add(goodsData._name, process);
        Analytics.CustomEvent(name, dic);
    }

    //买钻石
    public static void RMBGoodsBuy(GoodsData goodsData,string process)
    {
        var name = "钻石商城";
        var dic = new Dictionary<string, object>();
        dic.Add(goodsData._name, process);
        Analytics.CustomEvent(name, dic);
    }

    #endregion

    //签到
    public static void CheckIn(int dayNum, string process)
    {
        var name = "签到";
        var dic = new Dictionary<string, object>();
        dic.Add(process, "第" + dayNum + "天");
        Analytics.CustomEvent(name, dic);
    }

    //设置
    public static void Setting(string name, bool? isOpen = null)
    {
        Dictionary<string, object> dic;
        // With a value, a confirm event goes out first under "设置". The click event below follows
        // in every case, so a null argument sends only the click.
        if (isOpen != null)
        {
            var confirmEventName = "设置";
            dic = new Dictionary<string, object>();
            dic.Add(name, isOpen.Value ? "确定开启" : "确定关闭");
            Analytics.CustomEvent(confirmEventName, dic);
        }
        var clickEventName = "设置";
        dic = new Dictionary<string, object>();
        dic.Add(name, "点击");
        Analytics.CustomEvent(clickEventName, dic);
    }

    //大厅按钮
    public static void HallBtnClick(string name)
    {
        var eventName = "大厅按钮";
        var dic = new Dictionary<string, object>();
        dic.Add(name, "点击");
        Analytics.CustomEvent(eventName, dic);
    }

    //快捷购买
    public static void QuickBuy(int goodsID, string process)
    {
        // An id missing from GoodsMap sends nothing. Otherwise integer division names the event,
        // so goodsID 2015 gives "快捷购买-201".
        if (DataRuntime.GoodsMap.ContainsKey(goodsID))
        {
            var goods = DataRuntime.GoodsMap[goodsID];
            var name = "快捷购买-" + goodsID/10;
            var dic = new Dictionary<string, object>();
            dic.Add(goods._name, process);
            Analytics.CustomEvent(name, dic);
        }
    }

    //用户信息
    public static void PersonalDialogBtnClick(string name,bool isInGame =false )
    {
        var clickEventName = "个人中心";
        var dic = new Dictionary<string, object>();
        dic.Add(name, "点击");
        Analytics.CustomEvent(clickEventName, dic);

        // The click event above is sent every time. An in-game click adds a second event under the
        // same event name, so such clicks appear twice there.
        if (isInGame)
        {
            var inGameEventName = "个人中心";
            dic = new Dictionary<string, object>();
            dic.Add(name, "游戏内点击");
            Analytics.CustomEvent(inGameEventName, dic);
        }
    }

    //游戏内道具
    public static void InteractionProp(GoodsData goodsData,string process)
    {
        // Uses the same id/10 naming as GoodsBuy, so _id 305 gives "互动道具-30".
        var name = "互动道具-"+ goodsData._id/10;
        var dic = new Dictionary<string, object>();
        dic.Add(goodsData._name, process);
        Analytics.CustomEvent(name, dic);
    }

    #region 创建桌子 加入桌子
    //创建桌子
    public static void CreateTable(int roomID,string type, string process)
    {
        // An unknown room id sends nothing. The event name uses the room's display name rather
        // than its id, and type becomes the parameter key.
        if (DataRuntime.RoomMap.ContainsKey(roomID))
        {
            var room = DataRuntime.RoomMap[roomID];
            var name = "建桌子/"+room._name;
            var dic = new Dictionary<string, object>();
            dic.Add(type, process);
            Analytics.CustomEvent(name, dic);
        }
    }

    //创建桌子按钮
    public static void CreateTableBtnClick(int roomID)
    {
        if (DataRuntime.RoomMap.ContainsKey(roomID))
        {
            var room = DataRuntime.RoomMap[roomID];
            var name = "创建桌子按钮-"+roomID/10;
            var dic = new Dictionary<string, object>();
            dic.Add(room._name, "点击");
            Analytics.CustomEvent(name, dic);
        }
    }
    //桌子按钮
    public static void TableItemBtn(int tableID, string process)
    {
        // Needs two lookups: the table itself, then its _roomId in RoomMap. If either is missing,
        // nothing is sent. The name uses room._id/10 rather than tableID, so every table of one
        // room reports under the same event name.
        if (DataRuntime.tableMap.ContainsKey(tableID))
        {
            var table = DataRuntime.tableMap[tableID];
            if (DataRuntime.RoomMap.ContainsKey(table._roomId))
            {
                var room = DataRuntime.RoomMap[table._roomId];
                var name = "进桌子-" + room._id/10;
                var dic = new Dictionary<string, object>();
                dic.Add(room._name, process);
                Analytics.CustomEvent(name, dic);
            }
        }
    }

    //房间内按钮
    public static void RoomBtnClick(string btnName,string info= "点击")
    {
        var name = "房间内按钮";
        var dic = new Dictionary<string, object>();
        dic.Add(btnName, info);
        Analytics.CustomEvent(name, dic);
    }

    public static void RoomMenuClick(string name)
    {
        var eventName = "房间内菜单选项";
        var dic = new Dictionary<string, object>();
        dic.Add(name, "点击");
        Analytics.CustomEvent(eventName, dic);
    }
    #endregion
    #region 辅助信息


    //断线重练
    public static void NetWork(string name)
    {
        var eventName = "断线重连";
        var dic = new Dictionary<string, object>();
        // The caller's text is the value under a fixed key, unlike most methods here, where the
        // caller's string is the key.
        dic.Add("详情", name);
        Analytics.CustomEvent(eventName, dic);
    }

    //语音服务器连接
    public static void Voice(bool success,string service = "腾讯语音")
    {
        var name = "语音服务器连接";
        var dic = new Dictionary<string, object>();
        dic.Add(service,success?"成功":"失败");
        Analytics.CustomEvent(name, dic);
    }

    //DNS解析
    public static void DnsParse(bool success)
    {
        var name = "DNS解析";
        var dic = new Dictionary<string, object>();
        dic.Add("DNS解析", success ? "成功" : "失败");
        Analytics.CustomEvent(name, dic);
    }

    public static void Version(bool isNew)
    {
        // Putting the app version in the event name gives each build its own event. The parameter
        // holds 1 under either the new-user or the returning-user key.
        var name = "登录版本/" + Application.version;
        var dic = new Dictionary<string, object>();
        dic.Add(isNew?"新用户":"老用户", 1);
        Analytics.CustomEvent(name, dic);
    }
    #endregion
}
