/*
 * A map widget for a dropped animal that the player can tap. Reset looks up its DropAnimalInfo by
 * string id in DropAnimalManager, places the sim object and marks its map nodes as used. A tap
 * sends socket command 21902. On success the callback updates DropAnimalManager, grants rewards,
 * frees the same nodes and destroys the game object. On failure, OnSendFail shows a tip for one
 * status code.
 */
using UnityEngine;

namespace Base
{
    public class Animal : MapWidget
    {
        /// <summary>
        /// Every constructor overwrites this, so it refers to the most recently built animal.
        /// </summary>
        public static Animal Instance ;

        public Animal(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;
        }

        public bool isClear = false;
        public DropAnimalInfo info { get; protected set; }
        /// <summary>
        /// The parameter is cast to DropAnimalInfo, so any other MapWidgetInfo subtype throws here.
        /// The id passed on is the string id, not info.Id.
        /// </summary>
        public override void Reset(MapWidgetInfo info)
        {
            ID = info.Id;
            simObject = gameObject.GetComponent<SimObject>();
            string id = ((DropAnimalInfo)info).StrID;
            Reset(id, info.Position);
        }

        public override void Reset(int configId,Vector3 pos) { }

        public void Reset(string strId, Vector3 pos)
        {
            // The info is only looked up when none is set yet. GetInfo throws if the id is not in
            // the manager's dictionary.
            info = info ?? DropAnimalManager.Instance.GetInfo(strId);
            MapNodeItem node = MapNodeManager.Instance.GetNodeItemByPos(pos);

            simObject.Position = pos;

            gameObject.GetComponent<BoxCollider>().size = new Vector3(3f, 2f, 3f);
            gameObject.GetComponent<BoxCollider>().center += new Vector3(0f, 1f, 0f);

            // Nodes are tagged with ID + 10000. The success callback frees them with the same tag,
            // so both must change together.
            MapNodeManager.Instance.SetBeUsed(simObject, ID + 10000);
        }

        public override void OnTap(Gesture gesture)
        {
            // This is set only after a successful reply; after that, taps do nothing.
            if (isClear)
            {
                return;
            }
            SendCommand();
        }

        public void SendCommand()
        {
            SocketNetCommand command = new SocketNetCommand(21902,
               delegate (JsonValue json)
               {
                   // The animal is removed before Refresh so the rescheduled timer and spawn pass
                   // no longer see it. The reply's animalInfo may add a new one.
                   DropAnimalManager.Instance.RemoveAnimal(info.StrID);
                   RewardManager.Instance.ProcessCurrency(json, transform, null);
                   DropAnimalManager.Instance.UpdateAnimal(json.Get("animalInfo"));
                   DropAnimalManager.Instance.Refresh();
                   isClear = true;
                   // The effect reads Model's position, so it must run before DestroyImmediate
                   // removes the object.
                   EffectHelper.Create("animal_effect", Model.transform.position, 2);
                   MapNodeManager.Instance.Free(simObject.Position, simObject.Size, ID + 10000);
                   UnityEngine.Object.DestroyImmediate(gameObject);
                   TaskEventManager.Instance.OnGetAnimal();
               },
               OnSendFail);
            command.AddField("gpId", PlayerInfo.GetInstance().GetGpId());
            command.AddField("id", info.StrID);
            command.AddField("configId", info.ConfigId);
            SocketManager.GetInstance().Send(command);
        }

        public void OnSendFail(JsonValue json)
        {
            int sc = json.Get("sc").GetInt();
            switch (sc)
            {
                // Status 2501 shows a localized tip; every other code is ignored.
                case 2501:
                    WeakTipController.Create(LanguageManager.GetInstance().GetText("err_can_not_find_animal"));
                    break;
                default:
                    break;
            }
        }
    }
}
