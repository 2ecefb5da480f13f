using UnityEngine;

public class PreLoadResource : MonoBehaviour
{
	public bool isGlobalLoad;
        public GameObject[] preLoadObjs;
        public Texture[] preLoadTexs;
        public Material[] preLoadMats;
	
	public PreLoadResource()
	{
	}

	void Awake()
	{
		// DontDestroyOnLoad runs in Awake, so when isGlobalLoad is set the object and the assets
		// its arrays reference survive later scene loads; Unity applies this only to root
		// GameObjects.
		if(isGlobalLoad)	DontDestroyOnLoad(gameObject);
	}
}

/// <summary>
/// Base scene type whose hooks are all empty virtuals, so subclasses override only the ones they
/// need.
/// </summary>
public class HTScene {
        protected string name_;
        protected bool isLoadDirect_;

        public HTScene() {
        }

        /// <summary>
        /// This overload sets nothing, so GetName returns null and IsLoadDirect returns false until
        /// a named Init runs.
        /// </summary>
        public virtual void Init() {
              
        }

        protected virtual void Init(string name, bool isLoadDirect)
        {
                name_ = name;
                isLoadDirect_ = isLoadDirect;
        }

        public virtual void Init(string name)
        {
                // Always passes false, so a direct-load scene must call the protected two-argument
                // overload from a subclass.
                Init(name, false);
        }

	public virtual string GetName()
	{
		return name_;
        }

        public virtual void OnPreLoad() {
        }

        public virtual void OnPostLoad(HTScene lastScene) {
        }

        public virtual void OnPreUnLoad(HTScene nextScene) {
        }

        public virtual void OnPostUnLoad() {
        }

        public virtual bool IsLoadDirect() {
                return isLoadDirect_;
        }
}

/// <summary>
/// Manager event base.
/// </summary>
public class ManagerEvent
{		
        public const string GUIDE_MANAGER_INIT = "Guide_Manager_Init";
        public const string GUIDE_MANAGER_INIT2 = "Guide_Manager_Init2";
		
        public const string MANAGER_INIT = "Manager_Init";
        public const string MANAGER_CLEAR = "Manager_Clear";
}
