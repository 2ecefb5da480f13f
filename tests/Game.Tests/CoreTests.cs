/*
 * Tests the core through the program's own callers. SessionManager writes UserData.json under
 * persistentDataPath, and a new instance reads it back as it is added. Config managers bound by
 * class name load their tables on each "Manager_Init" broadcast, and a copy saved with
 * BJUtility.SaveByteConfig wins over the bundled table until RemoveConfigs. A SocketNetCommand's
 * Response parses the reply, sets GameManager's clock, broadcasts RESPONSE_EVENT and calls the
 * command's handler. The event center is global, so listeners and managers are removed in finally
 * blocks.
 */
using System;
using System.IO;
using System.Text;
using Base;
using BJFramework;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>
/// The core (JSON, BJUtility's files, events) through the program's own callers.
/// </summary>
[Collection("Engine")]
public class CoreTests : Sandbox
{
    [Fact]
    public void SessionSavesItsUserDataAndReadsItBackAtTheNextStart()
    {
        SessionManager first = new GameObject("Session").AddComponent<SessionManager>();
        // A new session reads a guide end id of -100, checked before anything is written.
        Assert.Equal(-100, first.GetGuideEndId());
        // A quote, a backslash, a newline and non-ASCII characters check that the id's escaping
        // survives the write and the read.
        first.SetLoginId("quick_\"a\\b\"\n\u00e9\u4e2d");
        first.SetLastAreaId(3);
        // 1700000000123 is above int.MaxValue (2147483647), so the round trip only holds if the
        // create time stays a long.
        first.SetCreateTime(1700000000123L);
        first.SetSoundVolum(0.25f);
        first.SetEnableChatTips(false);
        first.AddLoginAccount("mail@127.0.0.1", 1);
        first.AddLoginAccount("quick_x", 100);
        // The notice is filed under its flag, 7, which GetNoticeContent takes on the read; the
        // escaped newline comes back as a real one.
        first.SetNotice(JsonUtility.ToObject("{\"flag\":7,\"content\":\"line1\\nline2\"}"));
        // This builds [[1,2]] under "grid", so grid[0][1] reads 2 at the end.
        JsonValue nested = JsonValue.Array();
        nested.Add(JsonUtility.CreateJsonByIntList(new System.Collections.Generic.List<int> { 1, 2 }));
        first.AddData("grid", nested);
        first.Save();
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "UserData.json")));

        // There is no load call: adding the component is enough to read the saved file.
        SessionManager again = new GameObject("Session").AddComponent<SessionManager>();
        Assert.Equal("quick_\"a\\b\"\n\u00e9\u4e2d", again.GetLoginId());
        Assert.Equal(3, again.GetLastAreaId());
        Assert.Equal(1700000000123L, again.GetCreateTime());
        Assert.Equal(0.25f, again.GetSoundVolume());
        Assert.False(again.GetEnableChatTips());
        Assert.Equal("mail@127.0.0.1", again.GetLoginAccount(1));
        Assert.Equal("quick_x", again.GetLoginAccount(100));
        Assert.Equal("line1\nline2", again.GetNoticeContent(7));
        Assert.Equal(2, again.GetDataJson("grid").Get(0).Get(1).GetInt());
        // Keys the file lacks read as null values: defaults, and no throw.
        Assert.True(again.GetDataJson("missing").IsNull());
        // Get on a null value gives another null value, so a chain of lookups ends in GetInt's 0.
        Assert.Equal(0, again.GetDataJson("missing").Get(3).Get("x").GetInt());
        Assert.Null(again.GetDataStr("missing"));
    }

    [Fact]
    public void AnOldSaveWithoutVolumesTakesTheReadDefaults()
    {
        // This file has no volume, chat-tip or data fields, so the session has to fall back to 0.5
        // and true.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "UserData.json"), "{\"loginId\":\"u1\", \"notices\":[], \"userAccounts\":[{\"key\":1,\"value\":\"v\"}]}");

        SessionManager session = new GameObject("Session").AddComponent<SessionManager>();
        Assert.Equal("u1", session.GetLoginId());
        Assert.Equal(0.5f, session.GetSoundVolume());
        Assert.True(session.GetEnableChatTips());
        Assert.Equal("v", session.GetLoginAccount(1));
        // AddData still works when the loaded file had no data section.
        session.AddData("k", 5);
        Assert.Equal(5, session.GetDataInt("k"));
    }

    [Fact]
    public void StartTablesComeFromTheBundledConfigUnlessADownloadedCopyExists()
    {
        // The language step of the start: the session's language picks GameConfigLanguageEn.
        new GameObject("Session").AddComponent<SessionManager>().SetLang("En");
        // FetchLanguage runs before Init, so Init loads the table for the language that was set.
        LanguageManager.GetInstance().FetchLanguage();
        LanguageManager.GetInstance().Init();
        Assert.Equal("Tip: harvest your fields often.", LanguageTool.GetText("HELP_HIT_1"));
        // The bundled English table has two texts whose keys start with this head.
        Assert.Equal(2, LanguageManager.GetInstance().GetTextListByHead("help_hit_").Count);
        // An unknown key reads back as itself.
        Assert.Equal("no_such_key", LanguageTool.GetText("no_such_key"));

        // A manager bound by class name, as the config step builds them, loads on Manager_Init.
        GameObject host = new GameObject("Managers");
        // The manager is created from its class-name string, and GetLSharp then returns that bound
        // instance.
        BaseBehavior.CreateByUpdate(host, "GameConfigValuesManager");
        GameConfigValuesManager values = host.GetLSharp<GameConfigValuesManager>();
        try
        {
            // With no saved copy, the bundled table gives WorldChatCD as 30.
            EventNotificationCenter.GetInstance().Broadcast("Manager_Init");
            Assert.Equal(30, values.GetIntValue("WorldChatCD"));

            // The saved value is the text "[5,6]", which GetValue returns as a JSON array after
            // the next Manager_Init reloads.
            BJUtility.SaveByteConfig("GameConfigValues", Encoding.UTF8.GetBytes("{\"root\":[{\"key\":\"WorldChatCD\",\"value\":\"[5,6]\"}]}"));
            EventNotificationCenter.GetInstance().Broadcast("Manager_Init");
            Assert.Equal(6, values.GetValue("WorldChatCD").Get(1).GetInt());

            // A new config version wipes the downloaded copies.
            BJUtility.RemoveConfigs();
            // With the saved copies gone, the reload falls back to the bundled 30.
            EventNotificationCenter.GetInstance().Broadcast("Manager_Init");
            Assert.Equal(30, values.GetIntValue("WorldChatCD"));
        }
        finally
        {
            // Clearing the managers here keeps them from reacting to later broadcasts in other
            // tests.
            EventNotificationCenter.GetInstance().Broadcast("Manager_Clear");
        }
    }

    [Fact]
    public void ASocketReplyIsParsedSyncsTheClockAndReachesTheCommandsHandler()
    {
        GameManager clock = new GameObject("GameManager").AddComponent<GameManager>();
        new GameObject("SocketManager").AddComponent<SocketManager>();
        new GameObject("GuideController").AddComponent<GuideController>();
        JsonValue got = null;
        JsonValue broadcast = null;
        // The listener keeps what RESPONSE_EVENT carries, so the test can check that it is the
        // same object the handler got.
        EventNotificationCenter.Callback<JsonValue> onResponse = delegate(JsonValue json) { broadcast = json; };
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("RESPONSE_EVENT", onResponse);
        try
        {
            SocketNetCommand command = new SocketNetCommand(21001, delegate(JsonValue json) { got = json; });
            // At the top level, tc is the server time in seconds, and timeZone and dayOfWeek go to
            // the clock; the rsp entry's command matches 21001.
            command.Response("{\"sc\":0, \"tc\":1700000000, \"timeZone\":8, \"dayOfWeek\":3, \"rsp\":[{\"command\":21001, \"sc\":0, "
                + "\"cells\":[[1,2],[3,[4]]], \"name\":\"a\\\"b\\u00e9\\n\", \"none\":null}]}");
            Assert.True(command.isDone);
            Assert.Same(broadcast, got);
            // The clock keeps running after the sync, so a few seconds of drift are allowed.
            Assert.InRange(clock.GetCurrentTime() - 1700000000L, 0L, 5L);
            Assert.Equal(8, clock.GetTimeZone());
            Assert.Equal(3, clock.GetWeekDay());
            JsonValue entry = got.Get("rsp").Get(0);
            Assert.Equal("a\"b\u00e9\n", entry.Get("name").GetString());
            Assert.Equal(4, entry.Get("cells").Get(1).Get(1).Get(0).GetInt());
            Assert.True(entry.Get("none").IsNull());
            // An index past the end reads as a null value, not an exception.
            Assert.True(entry.Get("cells").Get(9).IsNull());
        }
        finally
        {
            // The listener is removed because the event center outlives the test.
            EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("RESPONSE_EVENT", onResponse);
        }
    }
}
