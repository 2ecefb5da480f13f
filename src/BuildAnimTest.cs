/*
 * Plays the clip named animName once each time play is ticked, marking the clip legacy before
 * starting it on the attached Animation.
 */
using UnityEngine;

public class BuildAnimTest : MonoBehaviour
{

	public string animName;
	public bool play;

	private Animation anim;

	void Awake(){
		anim = GetComponent<Animation>();
	}

    void Update()
    {
		if (play){
			play = false;
			AnimationClip clip = anim.GetClip(animName);
			clip.legacy = true;
			anim.Play(animName);
		}
    }
}
