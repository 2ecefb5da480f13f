/*
 * Holds one area server's id, name, host, port and status, all filled from a JSON object by Init
 * after construction. The status is a private enum that callers only reach through the Is* checks
 * or GetStatusText.
 */
using System;

public class AreaServerInfo
{
    public int Id { get; private set; }
    public string Name { get; private set; }
    public string Host { get; private set; }
    public int Port { get; private set; }
    private enum Status
    {
        Deleted = 0,
        Recommend = 1,
        Crowd = 2,
        Full = 3,
        Maintain = 4
    }
    const string STATUS_FORMAT = "server_status_{0}";


    private Status status_ = Status.Deleted;

    public AreaServerInfo()
    {

    }

    public void Init(JsonValue jsonData)
    {
        Id = jsonData.Get("areaId").GetInt();
        Name = jsonData.Get("areaName").GetString();
        // The integer is cast without range checks, so a value outside 0–4 matches no Is* check.
        status_ = (Status)jsonData.Get("status").GetInt();
        Host = jsonData.Get("host").GetString();
        Port = jsonData.Get("port").GetInt();
    }

    public string GetStatusText()
    {
        // The enum name is lowercased into the localization key, so Crowd looks up
        // "server_status_crowd".
        return LanguageManager.GetInstance().GetText(string.Format(STATUS_FORMAT, status_.ToString().ToLower()));
    }

    public bool IsRecomServer()
    {
        return status_ == Status.Recommend;
    }

    public bool IsDeleted()
    {
        return Status.Deleted == status_;
    }

    public bool IsRecommend()
    {
        return Status.Recommend == status_;
    }

    public bool IsCrowd()
    {
        return Status.Crowd == status_;
    }

    public bool IsFull()
    {
        return Status.Full == status_;
    }

    public bool IsMaintain()
    {
        // A null or empty host also counts as maintenance, whatever the status says.
        return status_ == Status.Maintain || String.IsNullOrEmpty(Host);
    }
}
