/*
 * Places pooled child items on a circular arc around this object's local origin. Resize clones
 * itemPrefab only for slots the pool lacks and puts item i at angle startAngle + cellAngle * i,
 * measured clockwise from local up. Each item is then either kept upright or turned to follow the
 * arc, activated, and passed to onInitializeItem. Pooled items beyond the requested count are
 * hidden rather than destroyed. MenuResize first drops destroyed entries from the pool, then
 * resizes to Count.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIArcGrid : MonoBehaviour
{
  public GameObject itemPrefab;
  public float radius;
  [Range(0f,360f)]
  public float startAngle;
  public float cellAngle;
  public int Count;
  public bool straighten = true;

  public SystemDelegate.InitItemDelegate onInitializeItem;
  protected List<GameObject> itemList = new List<GameObject>();

  //批量创建item
  public void Resize(int count)
  {
    ResizeItemList(count);
  }
  protected virtual void ResizeItemList(int count)
  {
    for (int i = 0; i < count; i++)
    {
      GameObject go = null;
      if (itemList.Count <= i)
      {
        go = NGUITools.AddChild(gameObject, itemPrefab);
        go.name = i.ToString("D2");
        itemList.Add(go);
      }

      else
        go = itemList[i];
      // Dividing by degrees per radian turns the angle into radians. With startAngle 0 and
      // cellAngle 30, i = 3 gives 90 degrees and the position (radius, 0), to the right. i = 0
      // gives (0, radius), straight up.
      float angle = (startAngle + cellAngle * i) / 57.29578f;
      go.transform.localPosition = new Vector3(Mathf.Sin(angle) * radius, Mathf.Cos(angle) * radius, 0);
      //局中的item不需要straighten，因为半径比较大的基本上线角度上没关系
      if (straighten)
        go.transform.eulerAngles = Vector3.zero;
      else
      {
        // Local rotation is cleared first so Rotate acts from zero instead of piling onto an
        // earlier turn. The negative z turn is clockwise, which points the item's up axis outward
        // along its position.
        go.transform.localEulerAngles = Vector3.zero;
        go.transform.Rotate(0 ,0 ,-(startAngle + cellAngle * i));
      }
      //这里打开go有利于后面numberOfObject>12(负数的时候)不用判断直接让itemList[2].SetActive(false);
      go.SetActive(true);

      if (onInitializeItem != null)
      {
        onInitializeItem(go, i);
      }

    }
    for (int i = count; i < itemList.Count; i++)
    {
      itemList[i].SetActive(false);
    }
    // The template is switched off after cloning, so later clones start inactive. The
    // SetActive(true) above is what turns every used item on.
    itemPrefab.SetActive(false);
  }

  [ContextMenu("Resize")]
  public void MenuResize()
  {
    //防止itemLis里面的item是missing的，所以要先清掉missing的item，再生成指定数量的item。
    itemList.RemoveAll(item => item == null);
    Resize(Count);
  }
}
