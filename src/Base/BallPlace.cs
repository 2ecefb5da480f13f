/*
 * Spawns Ball objects at random land nodes, cloning the inactive "Ball" child as a template.
 */
using UnityEngine;
using Base;

namespace Base
{
    public class BallPlace : LMonoBehaviour
    {
        GameObject ballItem;
        public BallPlace(LSharpBehavior behavior):base(behavior)
        {
            ballItem = behavior.GetCtrl("Ball");
        }
        
        MapNodeItem GetRandomPos()
        {
            var landNodeList = MapNodeManager.Instance.GetLandNodeItem();

            // Random.value can reach 1, so the index ranges from 0 to Count. For example, 5 nodes
            // and a value of 0.43 give index 2, the third node. An empty list, or an index equal
            // to Count, yields null.
            int index = Mathf.FloorToInt(UnityEngine.Random.value * landNodeList.Count);
            int i = 0;
            foreach (var node in landNodeList)
            {
                if (i == index)
                {
                    return node;
                }
                i++;
            }

            return null;
        }

        public void Create(FriendBallInfo ballInfo)
        {
            MapNodeItem itemNode = GetRandomPos();
            // With no node, nothing is spawned, and the ball's entry stays in BallManager.
            if (itemNode != null)
            {
                var ballObj = NGUITools.AddChild(gameObject, ballItem);
                ballObj.SetActive(true);
                var ballCtrl = ballObj.GetLSharp<Ball>();
                // Each ball is placed at the node's BuildPos.
                ballCtrl.Reset(itemNode.BuildPos, ballInfo);
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
