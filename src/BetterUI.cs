using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The named controls of a screen: m_lstData holds objects (controls, atlases) looked up by name.
/// With isRecordUI on, every child of the screen is recorded when it is initialised.
/// </summary>
public class BetterUI : BaseBehavior
{
    public List<Object> m_lstData = new List<Object>();

    private bool isRecorded_ = false;

    public override void Init()
    {
        if (isRecordUI && !isRecorded_)
        {
            isRecorded_ = true;
            RecordUI(transform);
        }
        base.Init();
    }

    /// <summary>
    /// The first live object of that name, recorded or (on a recorded screen) in its tree; null when
    /// none.
    /// </summary>
    public Object Get(string name)
    {
        foreach (Object obj in m_lstData)
        {
            if (obj && obj.name == name)
            {
                return obj;
            }
        }
        // Objects added under a recorded screen later (items cloned from a template) are looked up
        // in its tree.
        foreach (Transform child in GetComponentsInChildren<Transform>(true))
        {
            if (isRecordUI && child.name == name)
            {
                return child.gameObject;
            }
        }
        return null;
    }

    public bool Contains(string name)
    {
        return Get(name) != null;
    }

    public void Add(GameObject obj)
    {
        if (!m_lstData.Contains(obj))
        {
            m_lstData.Add(obj);
        }
    }

    /// <summary>
    /// Records the objects below root (inactive ones too): all of them, or only its children when
    /// deep is false.
    /// </summary>
    public void RecordUI(Transform root, bool deep = true)
    {
        foreach (Transform child in root)
        {
            Add(child.gameObject);
            if (deep)
            {
                RecordUI(child, true);
            }
        }
    }
}
