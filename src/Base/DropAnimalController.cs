/*
 * A lazily created singleton that spawns animal widgets for every stored drop that has come due,
 * once the player reaches the DropAnimalLevel config value.
 */
using UnityEngine;

namespace Base
{
    //动物控制器
    public class DropAnimalController
    {
        public static DropAnimalController mInstance;

        public static DropAnimalController Instance
        {
            get
            {
                if (mInstance == null)
                    mInstance = new DropAnimalController();
                return mInstance;
            }
        }

        //初始化
        public void Init()
        {
            if (PlayerLevelManager.Instance.currentLevel < GameConfigValuesManager.Instance.GetIntValue("DropAnimalLevel"))
            {
                return;
            }

            // IsActive returns true only the first time an animal is due and flags it, so repeated
            // Init calls spawn only newly due animals.
            foreach (string animalid in DropAnimalManager.Instance.animalInfoDict.Keys)
            {
                if (DropAnimalManager.Instance.IsActive(animalid))
                {
                    CreateAnimal(DropAnimalManager.Instance.GetInfo(animalid));
                }
            }
        }

        // 对动物进行创建
        private void CreateAnimal(DropAnimalInfo info)
        {
            // This class is not a MonoBehaviour, so the creation coroutine runs on
            // NetHeartBeatManager's instance.
            NetHeartBeatManager.Instance.StartCoroutine(MapWidgetFactory.Instance.Create(MapWidgetType.Animal,
                SceneController.Instance.AnimalContainer,info,Vector3.one, null));
        }
    }
}
