/*
 * Adds tap feedback to a scene model from the config found under the behaviour's "Name" string;
 * with no config nothing is wired.
 */
using UnityEngine;
namespace Base
{
	public class ModelClickController : LMonoBehaviour
	{
		private MultiTouchItem touchItem;
		private ModelClickConfig config;
		
		public ModelClickController (LSharpBehavior behavior) : base (behavior)
		{
			config = SceneModelClickManager.Instance.GetConfig(mBehavior.GetString("Name"));
			if(config == null)
				return;
			touchItem = mBehavior.GetComponent<MultiTouchItem>();
			if(touchItem == null)
			{
				touchItem = mBehavior.gameObject.AddComponent<MultiTouchItem>();
			}
			touchItem.OnTapEvent += OnTap;
			// When IsSound is false the audio plays as music right away; otherwise it plays on
			// each tap.
			if(!config.IsSound)
				AudioManager.Instance.PlayMusic(config.Audio, gameObject);
		}

		public virtual void OnTap(Gesture gesture)
		{
			// Taps are ignored in editor mode.
			if(GlobalConfig.isEditorModel)
			{
				return;
			}
			GameObject particles = null;
			if(!string.IsNullOrEmpty(config.Effect))
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				// The effect spawns at the first mesh collider hit by a ray from the mouse
				// position.
				RaycastHit hit = PhysisUtil.RayCastGetFirstMeshCollider(ray);
				particles = EffectHelper.Create(config.Effect, hit.point, 3);
			}
			if(config.IsSound)
				AudioManager.Instance.PlaySound(config.Audio, config.SoundWithEffect ? particles : gameObject, false);
		}
	}
}
