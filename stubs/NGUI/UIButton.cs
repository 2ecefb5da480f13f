// Stands in for NGUI's UIButton and UIButtonOffset: a click runs the button's onClick list.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public Color defaultColor = Color.white;
    public Color hover = Color.white;
    public Color pressed = Color.white;
    public System.Enum soundType;
    [SerializeField] bool mEnabled = true;

    // A disabled button's collider lets no pointer through.
    public bool isEnabled
    {
        get { Collider c = GetComponent<Collider>(); return enabled && (c != null ? c.enabled : mEnabled); }
        set { Collider c = GetComponent<Collider>(); if (c != null) c.enabled = value; mEnabled = value; }
    }

    void OnClick() { if (isEnabled) EventDelegate.Execute(onClick); }
}

public class UIButtonOffset : MonoBehaviour
{
}
