/*
 * Holds one map grid cell: its x/z position, a group that supplies the build height, and a field
 * id that keeps the cell locked until that field is unlocked. Status counts the cell as taken when
 * a user id is set or the cell is still locked. Free clears only the user.
 */
using UnityEngine;
[ExecuteInEditMode]
public class MapNodeItem
{
    public int Group;
    public int FieldId;
    [SerializeField]
    private Vector3 mPos = Vector3.zero;
    public int UserId = -1;

    public MapNodeItem()
    {
    }

    // 重置被与mapnodebarrier绑定解锁的item
    private bool isUnlock
    {
        get
        {
            if (FieldId == 0)
                return true;
            // Once the manager reports the field unlocked, FieldId is reset to 0, so later reads
            // return true without asking again. A FieldId of -1 is never reset and stays locked.
            if (MapNodeManager.Instance.IsUnlock(FieldId) && FieldId != -1)
            {
                FieldId = 0;
            }
            return FieldId == 0;
        }
    }


    public MapNodeGroupItem NodeGroup
    { get { return MapNodeGroup.Instance.GetGroupItemById(Group); } }
    public Vector3 BuildPos
    {
        get
        {
            return new Vector3(mPos.x, NodeGroup.Height, mPos.z);
        }
    }
    public Vector2 NodePos
    {
        get
        {
            return new Vector2(mPos.x, mPos.z);
        }
    }

    // 格子状态
    public bool Status
    { get { return UserId != -1 || !isUnlock; } }
    public void Load(JsonValue json)
    {
        // Expects an array ordered x, z, group, field id. The stored y is read by neither BuildPos
        // nor NodePos, which take height from the node group.
        float x = json.Get(0).GetFloat();
        float z = json.Get(1).GetFloat();
        Group = json.Get(2).GetInt();
        FieldId = json.Get(3).GetInt();
        mPos = new Vector3(x, -1f, z);
    }
    public void Free()
    {
        UserId = -1;
    }
}
