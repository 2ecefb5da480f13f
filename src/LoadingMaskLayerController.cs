/*
 * Reference-counted loading mask. The first LoadingMaskAdd loads it onto the top UI layer and
 * turns off first touch, and each LoadingMaskReduce lowers the count. At zero the mask is
 * destroyed and touch is turned back on. The panel stays almost invisible until lazyShowTime has
 * passed, so short loads show nothing.
 */
using UnityEngine;

public class LoadingMaskLayerController : MonoBehaviour {

	public static LoadingMaskLayerController Instance { get; private set; }
	
	public float lazyShowTime = 1.0f; //延迟显示时间
	private float curTime_ = 0;
	private float originAlpha ;
	private UIPanel panel_;

	public Transform img;

	public static void LoadingMaskAdd()
	{
		if(LoadingMaskLayerController.Instance == null)
		{
			Create();
		}

		Instance.AddCount();
	}
	
	public static void LoadingMaskReduce()
	{
		// A reduce with no mask alive is ignored and does not push the count below zero.
		if(LoadingMaskLayerController.Instance == null)
		{
			return;
		}
		
		Instance.ReduceCount();
	}

	static void Create()
	{
		//加载GUI
		GameObject guiObj = (GameObject)Resources.Load("UI/Base/LoadingMaskLayer");
		
		GameObject obj = Object.Instantiate(guiObj) as GameObject;
		
		LoadingMaskLayerController.Instance = obj.GetComponent<LoadingMaskLayerController>();
		//加载到最上层
		UIManager.GetInstance().CreateTopLayer(LoadingMaskLayerController.Instance.transform);
		UIManager.GetInstance().EnableFirstTouch(false);
		
	}
	
	int count = 0;
	void AddCount()
	{
		++count;
	}

	void ReduceCount()
	{
		--count;
		// Reaching zero ends the mask, so each add must be paired with one reduce.
		if(count <= 0)
		{
			End();
		}
	}
	
	void Start()
	{
		panel_ = gameObject.GetComponent<UIPanel>();
		curTime_ = 0f;
		originAlpha = panel_.alpha;
		// The panel stays nearly transparent until Update restores the alpha it had at start.
		panel_.alpha = 0.01f;

		this.img.GetComponent<UISpriteAnimation>().OnRoundEndEvent += (int round) =>{
			// Flips the spinner horizontally after every third round (3, 6, 9 and so on); y and z
			// scale are forced to 1.
			if( round % 3 == 0 ){
				img.localScale = new Vector3(img.localScale.x * -1,1,1);
			}
		} ;
	}

	void Update()
	{
		curTime_ += Time.deltaTime;
		if(curTime_ < lazyShowTime) { return; }

		panel_.alpha = originAlpha;
	}

	void End()
	{
		// Cleared first, so the next LoadingMaskAdd creates a new mask.
		LoadingMaskLayerController.Instance = null;
		this.transform.parent = null;
		
		Object.DestroyImmediate(gameObject);

		UIManager.GetInstance().EnableFirstTouch(true);
	}
}
