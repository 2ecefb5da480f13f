/*
 * Inspector values for one object: an ease type, a speed, and two animation names with a loop
 * count.
 */
using UnityEngine;
using Holoville.HOTween;

public class ScenePathData : MonoBehaviour
{
	public EaseType easeType;
	public float speed = 10;
	public string animName = "walk";
	public string nextAnimName = "idle";
	public float nextLoopTimes = 1;
}
