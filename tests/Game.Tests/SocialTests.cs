/*
 * End-to-end checks of the social screens in the logged-in game, run against the GameSession the
 * "Game" collection shares. Each test drives the UI through object paths under GameSession.Anchor,
 * feeds server pushes in with session_.Push and sets canned replies with Server.SetReply. It reads
 * the requests sent through Server.Received(code), indexing from a count taken just before the
 * action so that earlier tests' requests are skipped. Because the session outlives each test,
 * every test puts back what it changed: replies reset to null, friends it added pushed out again,
 * and item counts and fields restored, mostly in finally blocks.
 */
using System;
using Base;
using UnityEngine;
using Xunit;
using static GameSession;

/// <summary>
/// Chat (world, private, buy orders), mail, friends and visits, Facebook invite and share, ranking
/// and the player's profile, driven in the logged-in game as the player drives them.
/// </summary>
[Collection("Game")]
public class SocialTests
{
    /// <summary>
    /// Path prefixes ending in a slash, so child names are appended directly.
    /// </summary>
    private const string Chat = GameSession.Anchor + "ChatPanel/";
    private const string World = Chat + "WorldChatPanel/";

    private readonly GameSession session_;

    public SocialTests(GameSession session)
    {
        session_ = session;
        // The main screen's single-tool group, which the chat screens close, until the HUD builds it.
        if (MainUISingleToolController.Instance == null)
        {
            // xUnit builds a new SocialTests for every test, so this check keeps the shared game
            // to one such controller rather than one per test.
            LSharpHelper.GetLSharp<MainUISingleToolController>(new GameObject("FrontPanel")).Init();
        }
    }

    /// <summary>Lets the weak tips still showing go, so the next one is the one Tip reads.</summary>
    private static void ClearTips()
    {
        // The assertion fails if RunUntil reports false, that is, if a tip never leaves.
        Assert.True(GameSession.RunUntil(() => GameSession.Find("weaktip_text_label") == null));
    }

    /// <summary>The text of the weak tip showing.</summary>
    private static string Tip()
    {
        // Returns null when no tip is showing, so a missing tip fails an Assert.Equal on the text
        // rather than throwing here.
        GameObject label = GameSession.Find("weaktip_text_label");
        return label == null ? null : label.GetComponent<UILabel>().text;
    }

    private static string Base64(string text)
    {
        // Push "message" fields are built from the UTF-8 bytes in Base64; the chat rows show the
        // decoded text, as the private chat test checks with "hi there".
        return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text));
    }

    /// <summary>As the chat button of the main screen.</summary>
    private static void OpenChat()
    {
        // Stands in for the main screen's button. The 0.1 s run gives the panel time to build
        // before its world input is looked up.
        ChatController.Create();
        GameSession.Run(0.1f);
        Assert.NotNull(GameSession.Find(World + "WorldChatInfo/Input"));
    }

    private static void CloseChat()
    {
        GameSession.Click(Chat + "CloseBtn");
        // Waits for both the controller and its panel to go, so the next test's OpenChat starts
        // from nothing.
        Assert.True(GameSession.RunUntil(() => ChatController.Instance == null && GameSession.Find(Chat) == null));
    }

    private static string Row(string list, int index, bool self)
    {
        // Builds the label path from the list prefix, the two-digit index and the side. For
        // example, index 3 with self true gives
        // ".../ItemList/Item_Table/03/Chat_SelfItem/ContentMixLabel". A row on the other side, or
        // no row, gives null.
        GameObject label = GameSession.Find(list + "ItemList/Item_Table/" + index.ToString("D2") + (self ? "/Chat_SelfItem" : "/Chat_FriendItem") + "/ContentMixLabel");
        return label == null ? null : label.GetComponent<UIMixLabel>().Text;
    }

    [Fact]
    public void WorldChatShowsTheSentLineThenCoolsDownUntilDiamondsClearIt()
    {
        OpenChat();
        // The count before sending is the index the new line's row takes.
        int rows = ChatManager.Instance.WorldChatList.Count;
        // The tab is sent in the typed text, and the row is expected to read "helloall" with it
        // removed.
        GameSession.Type(World + "WorldChatInfo/Input", "hello\tall");
        GameSession.Click(World + "WorldChatInfo/SendBtn");
        GameSession.Run(0.2f);

        Assert.Equal("helloall", Row(World + "WorldChatInfo/", rows, true));
        // 30 s of cooldown, read on the clock a moment later.
        Assert.Matches("^00:00:(30|29)$", GameSession.Text(World + "CDPanel/CD_Label"));
        // While the cooldown runs, the input is gone and the CD panel stands in its place.
        Assert.Null(GameSession.Find(World + "WorldChatInfo/Input"));

        // The paid skip: one diamond for the time left.
        int diamonds = KnapsackManager.Instance.GetItemNum(102);
        // The three given, less the one the skip costs, leave diamonds + 2. The Cost of 2 below
        // then brings the count back to where it started.
        KnapsackManager.Instance.Reward(102, 3);
        GameSession.Click(World + "CDPanel/CD_ClearBtn");
        GameSession.Click(GameSession.Anchor + "ChatCDClearConfirmDlg/ConfirmBtn");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(World + "CDPanel") == null));
        Assert.NotNull(GameSession.Find(World + "WorldChatInfo/Input"));
        Assert.Equal(diamonds + 2, KnapsackManager.Instance.GetItemNum(102));
        KnapsackManager.Instance.Cost(102, 2);
        CloseChat();
    }

    [Fact]
    public void PrivateChatListsAnIncomingLineUnreadThenOpensTheChatAndSendsAReply()
    {
        // A type 3 push is a private line from Bob. It is expected to land in the notify list
        // before the chat is even opened.
        session_.Push("{\"type\":3,\"gpId\":\"20001\",\"name\":\"Bob\",\"icon\":\"1\",\"level\":4,\"time\":1700000000000,\"message\":\"" + Base64("hi there") + "\"}");
        Assert.False(ChatManager.Instance.IsMessageNotifyListEmpty());
        OpenChat();
        GameSession.Click(Chat + "ChatTabPrivateChat");
        GameSession.Run(0.1f);
        const string friend = Chat + "PrivateChatPanel/PC_FriendListPanel/FriendItem_Grid/00/";
        Assert.Equal("Bob", GameSession.Text(friend + "Name"));
        // The unread count on Bob's row. Further down, after opening his chat and coming back,
        // this label is gone.
        Assert.Equal("1", GameSession.Text(friend + "Count"));

        GameSession.Click(friend + "BG");
        const string box = Chat + "PrivateChatPanel/PC_PrivateChatPanel/PrivateChatInfoPanel/";
        Assert.Equal("Chat with Bob", GameSession.Text(Chat + "ChatTitle"));
        // Bob's line is row 00 on the friend side; the reply goes to row 01 on the player's own
        // side.
        Assert.Equal("hi there", Row(box, 0, false));
        GameSession.Type(box + "Input", "hello Bob");
        GameSession.Click(box + "SendBtn");
        GameSession.Run(0.1f);
        Assert.Equal("hello Bob", Row(box, 1, true));

        // Back to the list: the line is read.
        GameSession.Click(Chat + "Top_CloseBtn");
        Assert.Null(GameSession.Find(friend + "Count"));
        CloseChat();
    }

    [Fact]
    public void BuyOrdersListThePlayersOwnFirstAndRefusePostingBelowTheOrderLevel()
    {
        long later = GameManager.GetInstance().GetCurrentTime() + 3600;
        string me = PlayerInfo.GetInstance().GetGpId();
        // Three orders: Ann's o1 with status 0, Cid's o2 with status 1 and the player's own o3
        // with status 1.
        session_.Server.SetReply(21248, Json("{\"buyList\":["
            + "{\"orderId\":\"o1\",\"gpId\":\"20002\",\"name\":\"Ann\",\"icon\":\"1\",\"level\":6,\"rewardType\":1001,\"num\":10,\"allPrice\":100,\"expiredTime\":" + later + ",\"status\":0},"
            + "{\"orderId\":\"o2\",\"gpId\":\"20003\",\"name\":\"Cid\",\"icon\":\"1\",\"level\":6,\"rewardType\":1001,\"num\":5,\"allPrice\":50,\"expiredTime\":" + later + ",\"status\":1},"
            + "{\"orderId\":\"o3\",\"gpId\":\"" + me + "\",\"name\":\"me\",\"icon\":\"1\",\"level\":1,\"rewardType\":2001,\"num\":5,\"allPrice\":25,\"expiredTime\":" + later + ",\"status\":1}]}"));
        try
        {
            OpenChat();
            GameSession.Click(Chat + "ChatTabWantBuy");
            const string grid = Chat + "BusinessPanel/BusinessScrollView/Item_Grid/";
            // Only two rows are expected. o3, the player's own, is at 00 with its success mark,
            // and Ann's o1 is at 01; Cid's o2 gets no row.
            Assert.True(GameSession.RunUntil(() => GameSession.Find(grid + "01") != null));
            Assert.NotEmpty(session_.Server.Received(21248));
            Assert.Null(GameSession.Find(grid + "02"));
            Assert.NotNull(GameSession.Find(grid + "00/Chat_SelfItem/StatusSuccess"));
            Assert.Equal("Ann", GameSession.Text(grid + "01/Chat_FriendItem/NameLabel"));
            Assert.Equal("200%", GameSession.Text(grid + "01/Chat_FriendItem/RatioValue"));

            // Clearing before each click means the tip read next is the one that click raised.
            ClearTips();
            GameSession.Click(grid + "01/Chat_FriendItem/BG");
            Assert.Equal("Trading in chat opens at a higher level.", Tip());
            Assert.Null(GameSession.Find(GameSession.Anchor + "BusinessConfirmDlg"));
            ClearTips();
            GameSession.Click(Chat + "BusinessPanel/BP_PublishBuyInfo_Btn");
            // Both refusals come from the player's level, so no confirm dialog and no publish
            // panel open.
            Assert.Equal("Opens at level 3", Tip());
            Assert.Null(GameSession.Find(Chat + "BusinessPanel/BP_BuyPanelInfo"));
            CloseChat();
        }
        finally
        {
            session_.Server.SetReply(21248, null);
        }
    }

    [Fact]
    public void AnotherPlayersOrderFilledShowsTheCoinsGainedAndTheCropPaidAndItsConfirmSellsTheCrop()
    {
        // The role at level 3, where orders are filled (the last level: no level-up screens).
        int level = PlayerLevelManager.Instance.mCurrentLevel;
        // The field is written directly and put back in the finally block.
        PlayerLevelManager.Instance.mCurrentLevel = 3;
        int coins = KnapsackManager.Instance.GetCoin();
        int crops = KnapsackManager.Instance.GetItemNum(1001);
        session_.Server.SetReply(21248, Json("{\"buyList\":[{\"orderId\":\"o7\",\"gpId\":\"20002\",\"name\":\"Ann\",\"icon\":\"1\",\"level\":6,"
            + "\"rewardType\":1001,\"num\":5,\"allPrice\":50,\"expiredTime\":4102444800,\"status\":0}]}"));
        // The reply to the fill sets what the dialog shows and what the inventory moves: plus 50
        // of item 101 and minus 5 of item 1001.
        session_.Server.SetReply(21246, Json("{\"rewardInfo\":[{\"type\":101,\"num\":50}],\"costInfo\":[{\"type\":1001,\"num\":5}]}"));
        const string dlg = GameSession.Anchor + "BusinessConfirmDlg/";
        const string row = Chat + "BusinessPanel/BusinessScrollView/Item_Grid/00/Chat_FriendItem/";
        try
        {
            // The count before the click is the index of this test's fill request in
            // Received(21246).
            int sent = session_.Server.Received(21246).Count;
            OpenChat();
            GameSession.Click(Chat + "ChatTabWantBuy");
            GameSession.WaitFor(row + "BG");
            GameSession.Click(row + "BG");
            GameSession.WaitFor(dlg + "ConfirmBtn");
            Assert.Equal("+50 ", GameSession.Text(dlg + "ResItem/NumLabel"));
            Assert.Equal("-5 ", GameSession.Text(dlg + "CostItem/NumLabel"));
            Assert.Equal("Sell these goods to the buyer?", GameSession.Text(dlg + "Detail"));

            GameSession.Click(dlg + "ConfirmBtn");
            GameSession.WaitGone(dlg);
            // Waiting on the coin count, rather than on the dialog, covers the reply arriving
            // after the dialog closes.
            Assert.True(GameSession.RunUntil(() => KnapsackManager.Instance.GetCoin() == coins + 50));
            Assert.Equal("o7", (string)session_.Server.Received(21246)[sent]["orderId"]);
            Assert.Equal("20002", (string)session_.Server.Received(21246)[sent]["buyUserId"]);
            Assert.Equal(crops - 5, KnapsackManager.Instance.GetItemNum(1001));
            // The filled order's row leaves the list.
            Assert.Null(GameSession.Find(row));
            CloseChat();
        }
        finally
        {
            session_.Server.SetReply(21248, null);
            session_.Server.SetReply(21246, null);
            PlayerLevelManager.Instance.mCurrentLevel = level;
            // Spends whatever coins the test gained and gives back whatever crops it took, so a
            // test that stopped partway still restores both counts.
            KnapsackManager.Instance.Cost(101, KnapsackManager.Instance.GetCoin() - coins);
            KnapsackManager.Instance.Reward(1001, crops - KnapsackManager.Instance.GetItemNum(1001));
        }
    }

    [Fact]
    public void WorldChatPushesFromOthersReachTheListAndTheMainStripButTheEchoOfOurOwnDoesNot()
    {
        // The main screen's chat strip, as the HUD builds it.
        GameObject strip = MainChatController.Instance == null ? MainChatController.Create() : null;
        // A short run lets a freshly created strip build before the push reaches it.
        GameSession.Run(0.05f);
        int count = ChatManager.Instance.WorldChatList.Count;
        // A type 2 push is a world line. The strip's ChatItem is expected to show the sender's
        // name at once.
        session_.Push("{\"type\":2,\"gpId\":\"20001\",\"name\":\"Bob\",\"icon\":\"1\",\"level\":4,\"time\":1700000000000,\"message\":\"" + Base64("hi all") + "\"}");
        Transform tip = MainChatController.Instance.transform.Find("Info/ChatPanel/ChatItem");
        Assert.Equal("Bob", tip.Find("NameLabel").GetComponent<UILabel>().text);
        session_.Push("{\"type\":2,\"gpId\":\"" + PlayerInfo.GetInstance().GetGpId() + "\",\"name\":\"me\",\"icon\":\"1\",\"level\":1,\"time\":1700000001000,\"message\":\"" + Base64("mine") + "\"}");
        // Two pushes but one new entry: the one carrying the player's own gpId is not added.
        Assert.Equal(count + 1, ChatManager.Instance.WorldChatList.Count);

        OpenChat();
        // Bob's line sits at the index the list had before the pushes, on the friend side.
        Assert.Equal("hi all", Row(World + "WorldChatInfo/", count, false));
        CloseChat();
        if (strip != null)
        {
            // Only a strip this test created is destroyed; one the HUD built stays.
            UnityEngine.Object.Destroy(strip);
        }
    }

    /// <summary>
    /// Builds a type 14 mail push. It is valid from the current game time until that time plus end.
    /// For example, end 3600 gives an "end" of now + 3600.
    /// </summary>
    private static string Mail(string giftId, string title, long end, string rewards)
    {
        long now = GameManager.GetInstance().GetCurrentTime();
        return "{\"type\":14,\"giftId\":\"" + giftId + "\",\"title\":\"" + title + "\",\"desc\":\"Thanks for playing\",\"begin\":" + now
            + ",\"end\":" + (now + end) + ",\"rewardInfo\":[" + rewards + "]}";
    }

    [Fact]
    public void MailPushedIsMarkedListedReadAndItsRewardClaimed()
    {
        int coins = KnapsackManager.Instance.GetItemNum(101);
        session_.Push(Mail("g1", "Gift", 3600, "{\"type\":101,\"num\":50}"));
        OpenChat();
        Assert.NotNull(GameSession.Find(Chat + "MailMessageNotify"));
        GameSession.Click(Chat + "ChatTabMail");
        Assert.Null(GameSession.Find(Chat + "MailMessageNotify"));
        const string list = Chat + "MailPanel/Mail/PC_MailListPanel/MailItem_Grid/";
        // The pushed mail is expected as the last row, so its index is the list count minus one,
        // in two digits.
        string row = list + (ChatManager.Instance.GetChatMailList().Count - 1).ToString("D2") + "/";
        Assert.StartsWith("Gift [", GameSession.Text(row + "Name"));
        Assert.NotNull(GameSession.Find(row + "Hit"));

        GameSession.Click(row + "showBtn");
        const string info = Chat + "MailPanel/Mail/PC_MailPanel/MailInfoPanel/";
        Assert.Equal("Gift", GameSession.Text(info + "NameLabel"));
        Assert.Equal("Thanks for playing", GameSession.Text(info + "Content"));
        GameSession.Click(info + "Reward/GetRewardBtn");
        GameSession.Run(0.1f);
        Assert.Equal(coins + 50, KnapsackManager.Instance.GetItemNum(101));
        // Claiming removes the mail from the list. The mail list panel is shown again, and the 50
        // coins are spent back.
        Assert.DoesNotContain(ChatManager.Instance.GetChatMailList(), m => m.Id == "g1");
        Assert.NotNull(GameSession.Find(Chat + "MailPanel/Mail/PC_MailListPanel"));
        KnapsackManager.Instance.Cost(101, 50);
        CloseChat();
    }

    /// <summary>
    /// Parses with System.Text.Json; the cast throws if the text is not a JSON object.
    /// </summary>
    private static System.Text.Json.Nodes.JsonObject Json(string json)
    {
        return (System.Text.Json.Nodes.JsonObject)System.Text.Json.Nodes.JsonNode.Parse(json);
    }

    [Fact]
    public void RankingListsTheBoardAndThePlayersPlaceAndAsksForEachBoardOnce()
    {
        string me = PlayerInfo.GetInstance().GetGpId();
        // Two entries with the player second, which gives a board of two rows and rank_2 on the
        // player's own place.
        session_.Server.SetReply(21911, Json("{\"rankList\":[{\"gpid\":\"20001\",\"name\":\"Top\",\"value\":30,\"icon\":\"1\"},"
            + "{\"gpid\":\"" + me + "\",\"name\":\"me\",\"value\":1,\"icon\":\"0\"}]}"));
        try
        {
            int asked = session_.Server.Received(21911).Count;
            // Tap comes from the static import of GameSession.
            Tap(BuildingType.Rank);
            const string rank = GameSession.Anchor + "RankPanel/";
            Transform grid = null;
            // The assignment inside the lambda keeps the grid for the later checks, which read its
            // child count after each tab.
            Assert.True(GameSession.RunUntil(() => (grid = GameSession.Find(rank + "RankScrollView/RankGrid").transform).childCount == 2));
            Assert.Equal("Top", grid.GetChild(0).Find("NameLabel").GetComponent<UILabel>().text);
            Assert.Equal("rank_1", grid.GetChild(0).Find("RankNum/RankNum_Spr").GetComponent<UISprite>().spriteName);
            Assert.Equal("rank_2", GameSession.Find(rank + "Player_RankNum/RankNum_Spr").GetComponent<UISprite>().spriteName);
            // Opening the panel asks for board type 1 first.
            Assert.Equal(1, (int)session_.Server.Received(21911)[asked]["type"]);

            // Another board is asked for; the first one, seen again, is not.
            session_.Server.SetReply(21911, Json("{\"rankList\":[{\"gpid\":\"20001\",\"name\":\"Top\",\"value\":9,\"icon\":\"1\"}]}"));
            GameSession.Click(rank + "BtnFlower");
            Assert.True(GameSession.RunUntil(() => grid.childCount == 1));
            Assert.NotNull(GameSession.Find(rank + "Player_RankNum/OutOfRank"));
            // The flower tab sends type 5. Its one-row reply leaves the player off the board, so
            // OutOfRank shows.
            Assert.Equal(5, (int)session_.Server.Received(21911)[asked + 1]["type"]);
            GameSession.Click(rank + "BtnLevel");
            // Going back to the level board shows its two rows at once, without waiting for a
            // request.
            Assert.Equal(2, grid.childCount);
            GameSession.Run(0.2f);
            // After the wait, only the two requests (types 1 and 5) went out, so the first board
            // is not asked for again.
            Assert.Equal(asked + 2, session_.Server.Received(21911).Count);
            GameSession.Click(rank + "CloseBtn");
            Assert.True(GameSession.RunUntil(() => GameSession.Find(rank) == null));
        }
        finally
        {
            session_.Server.SetReply(21911, null);
        }
    }

    /// <summary>
    /// Builds one friend entry for a push or a reply. The outer type is the push type, and
    /// friendType is stored with the entry. Tests push type 1 to add an entry and type 4 in cleanup
    /// for entries they added.
    /// </summary>
    private static string Friend(int type, string gpId, string name, int friendType)
    {
        return "{\"type\":" + type + ",\"gpId\":\"" + gpId + "\",\"name\":\"" + name + "\",\"icon\":\"1\",\"level\":3,\"friendType\":" + friendType + "}";
    }

    [Fact]
    public void FriendsGetAFlowerOnlyWhenThePlayerHasOneAndARecommendedPlayerIsAdded()
    {
        const string panel = GameSession.Anchor + "FriendTabPanel/";
        // Dan is added as a friend before the panel opens.
        session_.Push(Friend(1, "20011", "Dan", 1));
        // The island's characters are listed first.
        string friends = panel + "Window_Friend/Window_Friend_Grid/" + FriendManager.Instance.GetNpcCount().ToString("D2") + "/";
        GameSession.Click(GameSession.Anchor + "MainPanel/FrontPanel/BLGrid/202");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(friends + "FriendType1/Name") != null));
        Assert.Equal("Dan", GameSession.Text(friends + "FriendType1/Name"));
        // One friend, Dan, out of 50.
        Assert.Equal("1/50", GameSession.Text(panel + "InfoTable/TitleTable/TitleNum"));

        ClearTips();
        GameSession.Click(friends + "FriendType1/FriendType1_FlowerBtn");
        // With no roses, the first click only raises the tip.
        Assert.Equal("You have no roses left.", Tip());
        KnapsackManager.Instance.Reward(BaseKnapsackType.Flower, 1);
        GameSession.Click(friends + "FriendType1/FriendType1_FlowerBtn");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(friends + "FriendType1/FriendType1_FlowerHasBtn") != null));
        // The rose given just before is spent by the second click: the bag and the panel's count
        // both read 0 and the button turns to its sent state.
        Assert.Equal(0, KnapsackManager.Instance.GetItemNum(BaseKnapsackType.Flower));
        Assert.Equal("0", GameSession.Text(panel + "InfoTable/FlowerTable/FlowerNum"));

        session_.Server.SetReply(21196, Json("{\"recommendList\":[" + Friend(0, "20012", "Eve", 4) + "]}"));
        // Eve comes recommended with friendType 4. The add reply returns her with friendType 1,
        // and FriendManager is expected to hold her as a friend.
        session_.Server.SetReply(21192, Json("{\"friendInfo\":" + Friend(0, "20012", "Eve", 1) + "}"));
        try
        {
            int added = session_.Server.Received(21192).Count;
            GameSession.Click(panel + "TAB_Recommend");
            const string recommended = panel + "Window_Recommend/Window_Recommend_Grid/00/FriendType4/";
            Assert.True(GameSession.RunUntil(() => GameSession.Find(recommended + "Name") != null));
            Assert.Equal("Eve", GameSession.Text(recommended + "Name"));
            GameSession.Click(recommended + "FriendType4_AddBtn");
            Assert.True(GameSession.RunUntil(() => FriendManager.Instance.Contains(FriendType.Friend, "20012")));
            // The add request carries the recommended player's gpId as friendId.
            Assert.Equal("20012", (string)session_.Server.Received(21192)[added]["friendId"]);
            GameSession.Click(panel + "TAB_Friend");
            // Eve joins Dan, so the count goes from 1/50 to 2/50.
            Assert.Equal("2/50", GameSession.Text(panel + "InfoTable/TitleTable/TitleNum"));
        }
        finally
        {
            session_.Server.SetReply(21196, null);
            session_.Server.SetReply(21192, null);
            // One push with two type 4 entries takes Dan and Eve out again before the panel is
            // closed.
            session_.Push(Friend(4, "20011", "Dan", 1) + "," + Friend(4, "20012", "Eve", 1));
            GameSession.Click(panel + "CloseBtn");
            Assert.True(GameSession.RunUntil(() => GameSession.Find(panel) == null));
        }
    }

    [Fact]
    public void FacebookStaysUnlinkedWhileTheSignInRefusesAndARankingShareUploadsNothing()
    {
        const string panel = GameSession.Anchor + "FriendTabPanel/";
        GameSession.Click(GameSession.Anchor + "MainPanel/FrontPanel/BLGrid/202");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(panel + "FacebookItem") != null));
        // The panel's offer before linking.
        Assert.Equal("Link Facebook for 10 diamonds", GameSession.Text(panel + "FacebookItem/FacebookText"));
        GameSession.Click(panel + "FacebookItem");
        GameSession.Run(0.2f);
        // The link button stays after the sign-in attempt and no invite button or invite panel
        // appears, which shows the account stayed unlinked.
        Assert.NotNull(GameSession.Find(panel + "FacebookItem/FacebookLinkBtn"));
        Assert.Null(GameSession.Find(panel + "FacebookItem/FacebookInvitationBtn"));
        Assert.Null(GameSession.Find(GameSession.Anchor + "FriendInvitePanel"));
        GameSession.Click(panel + "TAB_Facebook");
        // With one child subtracted, no Facebook friend rows are listed.
        Assert.Equal(0, GameSession.Find(panel + "Window_Facebook/Window_Facebook_Grid").transform.childCount - 1);
        GameSession.Click(panel + "CloseBtn");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(panel) == null));

        // The ranking's broadcast: a picture of the screen to share.
        const string rank = GameSession.Anchor + "RankPanel/";
        const string share = GameSession.Anchor + "FriendSharePanel/";
        Tap(BuildingType.Rank);
        Assert.True(GameSession.RunUntil(() => RankPanelController.Instance != null));
        GameSession.Click(rank + "BroadcastBtn");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(share + "ShareBtn") != null));
        Assert.Equal("My place on the island rankings", GameSession.Text(share + "Content"));
        // Every file under the persistent data folder is listed before the share.
        string[] saved = System.IO.Directory.GetFiles(Application.persistentDataPath, "*", System.IO.SearchOption.AllDirectories);
        GameSession.Click(share + "ShareBtn");
        GameSession.Run(1.5f);
        // An identical listing after 1.5 s means the share wrote no file there.
        Assert.Equal(saved, System.IO.Directory.GetFiles(Application.persistentDataPath, "*", System.IO.SearchOption.AllDirectories));
        GameSession.Click(share + "CloseBtn");
        GameSession.Click(rank + "CloseBtn");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(rank) == null && GameSession.Find(share) == null));
    }

    [Fact]
    public void ProfileShowsThePlayerAndABuiltInIconChosenIsSentAndShownOnceTheServerTakesIt()
    {
        const string info = GameSession.Anchor + "PlayerInfoPanel/Info/";
        const string icons = GameSession.Anchor + "SystemIconPanel/";
        string icon = PlayerInfo.GetInstance().GetIcon();
        GameSession.Click(GameSession.Anchor + "MainPanel/FrontPanel/TL_Icon_Panel/IconPrefab");
        Assert.True(GameSession.RunUntil(() => PlayerInfoController.Instance != null && GameSession.Find(info + "Name_Label") != null));
        Assert.Equal(PlayerInfo.GetInstance().GetName(), GameSession.Text(info + "Name_Label"));
        Assert.Equal(PlayerInfo.GetInstance().GetGpId(), GameSession.Text(info + "ID_Label"));

        GameSession.Click(info + "IconSetting");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "BtnGridPanel/Point/BtnGrid/00") != null));
        GameSession.Click(GameSession.Anchor + "BtnGridPanel/Point/BtnGrid/00");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(icons + "ResGrid/02/Icon") != null));
        Assert.Null(GameSession.Find(GameSession.Anchor + "BtnGridPanel"));
        // Counted before the click so the index below picks out this test's icon request.
        int sent = session_.Server.Received(20010).Count;
        GameSession.Click(icons + "ResGrid/02/Icon");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "SystemIconPanel") == null));
        // The icon at grid position 02 is sent as "2". The profile data and the shown sprite take
        // the same value.
        Assert.Equal("2", (string)session_.Server.Received(20010)[sent]["icon"]);
        Assert.Equal("2", PlayerInfo.GetInstance().GetIcon());
        Assert.Equal("2", GameSession.Find(info + "Icon_Point/IconPrefab/Icon_Sprite").GetComponent<UISprite>().spriteName);

        // Restores the icon in the local profile only; no request is sent or awaited for it.
        PlayerInfo.GetInstance().SetIcon(icon);
        GameSession.Click(GameSession.Anchor + "PlayerInfoPanel/CloseBtn");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "PlayerInfoPanel") == null));
    }

    [Fact]
    public void AFriendsIslandIsVisitedFromTheFriendListItsAirshipShownAndTheGoHomeButtonBringsThePlayerBack()
    {
        const string panel = GameSession.Anchor + "FriendTabPanel/";
        const string visit = GameSession.Anchor + "VisitPanel/FrontPanel/";
        session_.Push(Friend(1, "20021", "Fay", 1));
        // Fay's island for the visit reply: building 9 and building 17, the second with its
        // challenge info.
        session_.Server.SetReply(20009, Json("{\"userInfo\":{\"gpId\":\"20021\",\"name\":\"Fay\",\"icon\":\"1\",\"playerLevel\":2,\"exp\":75,\"areaInfo\":[],\"collectInfo\":[],"
            + "\"buildingInfo\":[{\"id\":9,\"configId\":2000,\"position\":{\"x\":2,\"y\":0,\"z\":2},\"euler\":0,\"createFlag\":true,\"buildEndTime\":0,\"info\":{}},"
            + "{\"id\":17,\"configId\":13000,\"position\":{\"x\":16,\"y\":0,\"z\":4},\"euler\":0,\"createFlag\":true,\"buildEndTime\":0,"
            + "\"info\":{\"resumeTimes\":3,\"superReward\":[],\"challenge\":[]}}]}}"));
        // The player's island, all placed.
        Assert.True(GameSession.RunUntil(() => BuildingManager.Instance.WidgetInfoList.Count == 0 && CloudAnimationController.Instance == null));
        // The player's building ids, compared after coming home.
        var own = new System.Collections.Generic.List<int>(BuildingManager.Instance.GetBuildingDict().Keys);
        int sent = session_.Server.Received(20009).Count;
        try
        {
            string fay = panel + "Window_Friend/Window_Friend_Grid/" + FriendManager.Instance.GetNpcCount().ToString("D2") + "/IconPrefab";
            GameSession.Click(GameSession.Anchor + "MainPanel/FrontPanel/BLGrid/202");
            Assert.True(GameSession.RunUntil(() => GameSession.Find(fay) != null));
            GameSession.Click(fay);
            Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "BtnGridPanel/Point/BtnGrid/00") != null));
            GameSession.Click(GameSession.Anchor + "BtnGridPanel/Point/BtnGrid/00");
            Assert.True(GameSession.RunUntil(() => VisitUIController.Instance != null && CloudAnimationController.Instance == null), "no visit");
            // The visit request names the friend by gpId.
            Assert.Equal("20021", (string)session_.Server.Received(20009)[sent]["friendId"]);
            Assert.True(GlobalConfig.isVisitModel);
            Assert.Equal("Fay's island", GameSession.Text(visit + "TL_Name"));
            Assert.Equal("2", GameSession.Text(visit + "TL_Level_Value"));
            // Her experience ring: 75 of level 2's 50 to 150.
            Assert.Equal(0.25f, GameSession.Find(visit + "TL_EXP_Image").GetComponent<UISprite>().fillAmount);
            Assert.NotNull(GameSession.Find(visit + "TL_FlowerBtn"));
            Assert.Null(GameSession.Find(visit + "TL_AddBtn"));
            // While visiting, the building dictionary holds only Fay's buildings, and the main
            // panel is gone.
            Assert.Equal(new[] { 9, 17 }, BuildingManager.Instance.GetBuildingDict().Keys);
            Assert.Null(GameSession.Find(GameSession.Anchor + "MainPanel"));

            // The friend's airship shows its challenge, no star won yet.
            Tap(BuildingManager.Instance.GetBuildingByID(17));
            // WaitFor blocks until the panel's close button exists.
            GameSession.WaitFor(GameSession.Anchor + "AirShipVisitPanel/CloseBtn");
            // Her airship's challenge shows a reward label of 0.
            Assert.Equal("0", GameSession.Text(GameSession.Anchor + "AirShipVisitPanel/Info_Front_Panel/Info_Front_Reward_Label"));
            GameSession.Click(GameSession.Anchor + "AirShipVisitPanel/CloseBtn");
            GameSession.WaitGone(GameSession.Anchor + "AirShipVisitPanel");

            GameSession.Click(visit + "BLGrid/1000");
            Assert.True(GameSession.RunUntil(() => MainUIController.Instance != null && CloudAnimationController.Instance == null), "not back home");
            Assert.False(GlobalConfig.isVisitModel);
            // The clouds of the way back open and go; none is left over the island.
            Assert.Null(GameSession.Find("/UI Root/CloudAnimation"));
            Assert.Null(GameSession.Find(GameSession.Anchor + "VisitPanel"));
            // The player's own buildings are back under the same ids and in the same order.
            Assert.Equal(own, new System.Collections.Generic.List<int>(BuildingManager.Instance.GetBuildingDict().Keys));
        }
        finally
        {
            session_.Server.SetReply(20009, null);
            // Fay is pushed out of the friend list in cleanup.
            session_.Push(Friend(4, "20021", "Fay", 1));
        }
    }

    [Fact]
    public void ARivalsPortPanelOffersAFollowToAStrangerAndOnlyAVisitToAPlayerFollowed()
    {
        const string panel = GameSession.Anchor + "FakePlayerPanel/";
        // Opens the port panel for Gil, who is not yet in the friend list.
        FakePlayerController.Create(new FakePlayerInfo(BJFramework.JsonUtility.ToObjectFromJS("{\"gpId\":\"20031\",\"name\":\"Gil\",\"icon\":\"1\",\"level\":5}")));
        GameSession.Run(0.1f);
        Assert.Equal("Gil", GameSession.Text(panel + "Name_Label"));
        Assert.Null(GameSession.Find(panel + "IsFriend"));
        Assert.Equal("Visit", GameSession.Text(panel + "IsnotFriend/VisitBtn2/VisitBtn_Label2"));
        int sent = session_.Server.Received(21192).Count;
        GameSession.Click(panel + "IsnotFriend/AddFriendBtn");
        // Following a stranger closes the panel and sends a request.
        Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "FakePlayerPanel") == null && session_.Server.Received(21192).Count > sent));
        Assert.Equal("20031", (string)session_.Server.Received(21192)[sent]["friendId"]);
        // The request names Gil as friendId with type 1.
        Assert.Equal(1, (int)session_.Server.Received(21192)[sent]["type"]);

        // Gil comes back with friendType 2, so on reopening, the panel is expected to offer only
        // the visit button in its IsFriend part.
        session_.Push(Friend(1, "20031", "Gil", 2));
        FakePlayerController.Create(new FakePlayerInfo(BJFramework.JsonUtility.ToObjectFromJS("{\"gpId\":\"20031\",\"name\":\"Gil\",\"icon\":\"1\",\"level\":5}")));
        GameSession.Run(0.1f);
        Assert.NotNull(GameSession.Find(panel + "IsFriend/VisitBtn1"));
        Assert.Null(GameSession.Find(panel + "IsnotFriend"));
        // Ends the panel through its UIComponent, the same way it is closed elsewhere. Gil is then
        // pushed out, and the test waits for the panel to go.
        FakePlayerController.Instance.GetComponent<UIComponent>().End();
        session_.Push(Friend(4, "20031", "Gil", 2));
        Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "FakePlayerPanel") == null));
    }
}
