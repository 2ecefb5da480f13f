using System;
using Base;
using UnityEngine;
using Xunit;

/// <summary>
/// Chat (world, private, buy orders), mail, friends and visits, Facebook invite and share, ranking
/// and the player's profile, driven in the logged-in game as the player drives them.
/// </summary>
[Collection("Game")]
public class SocialTests
{
    private const string Chat = GameSession.Anchor + "ChatPanel/";
    private const string World = Chat + "WorldChatPanel/";

    public SocialTests(GameSession session)
    {
        // The main screen's single-tool group, which the chat screens close, until the HUD builds it.
        if (MainUISingleToolController.Instance == null)
        {
            LSharpHelper.GetLSharp<MainUISingleToolController>(new GameObject("FrontPanel")).Init();
        }
    }

    /// <summary>A server push, delivered in a reply's "msg" list as the program's receive path gets it.</summary>
    private static void Push(string msg)
    {
        new SocketNetCommand(20007, json => { }).Response("{\"sc\":0,\"msg\":[" + msg + "]}");
    }

    private static string Base64(string text)
    {
        return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text));
    }

    /// <summary>As the chat button of the main screen.</summary>
    private static void OpenChat()
    {
        ChatController.Create();
        GameSession.Run(0.1f);
        Assert.NotNull(GameSession.Find(World + "WorldChatInfo/Input"));
    }

    private static void CloseChat()
    {
        GameSession.Click(Chat + "CloseBtn");
        Assert.True(GameSession.RunUntil(() => ChatController.Instance == null && GameSession.Find(Chat) == null));
    }

    private static string Row(string list, int index, bool self)
    {
        GameObject label = GameSession.Find(list + "ItemList/Item_Table/" + index.ToString("D2") + (self ? "/Chat_SelfItem" : "/Chat_FriendItem") + "/ContentMixLabel");
        return label == null ? null : label.GetComponent<UIMixLabel>().Text;
    }

    [Fact]
    public void WorldChatShowsTheSentLineThenCoolsDownUntilDiamondsClearIt()
    {
        OpenChat();
        int rows = ChatManager.Instance.WorldChatList.Count;
        GameSession.Type(World + "WorldChatInfo/Input", "hello\tall");
        GameSession.Click(World + "WorldChatInfo/SendBtn");
        GameSession.Run(0.2f);

        Assert.Equal("helloall", Row(World + "WorldChatInfo/", rows, true));
        Assert.Equal("00:00:30", GameSession.Text(World + "CDPanel/CD_Label"));
        Assert.Null(GameSession.Find(World + "WorldChatInfo/Input"));

        // The paid skip: one diamond for the time left.
        int diamonds = KnapsackManager.Instance.GetItemNum(102);
        KnapsackManager.Instance.Reward(102, 3);
        GameSession.Click(World + "CDPanel/CD_ClearBtn");
        GameSession.Click(GameSession.Anchor + "ChatCDClearConfirmDlg/ConfirmBtn");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(World + "CDPanel") == null));
        Assert.NotNull(GameSession.Find(World + "WorldChatInfo/Input"));
        Assert.Equal(diamonds + 2, KnapsackManager.Instance.GetItemNum(102));
        KnapsackManager.Instance.Cost(102, 2);
        CloseChat();
    }
}
