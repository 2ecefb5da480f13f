using UnityEngine;

/// <summary>
/// Finds an object by its path of names ("Panel/Child/Button") and fires an event on it, for the
/// guide's navigation.
/// </summary>
public static class FindObjBJUtility
{
    /// <summary>
    /// The first segment names an active object of the scene; each next segment names a child of
    /// the one before, which may be inactive only when includeInactive. Null when none matches.
    /// </summary>
    public static GameObject Find(string path, bool includeInactive)
    {
        string[] names = path.Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
        if (names.Length == 0)
        {
            return null;
        }
        foreach (Transform start in Object.FindObjectsOfType<Transform>())
        {
            if (start.name != names[0])
            {
                continue;
            }
            Transform t = start;
            for (int i = 1; i < names.Length && t != null; i++)
            {
                t = t.Find(names[i]);
            }
            if (t != null && (includeInactive || t.gameObject.activeInHierarchy))
            {
                return t.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Sends the named event to the object's scripts; no name means a click.
    /// </summary>
    public static void TriggerEvent(GameObject obj, string eventName)
    {
        obj.SendMessage(string.IsNullOrEmpty(eventName) ? "OnClick" : eventName, SendMessageOptions.DontRequireReceiver);
    }
}
