/*
 * Extension that lets any MonoBehaviour wrap a coroutine in a Task.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class TaskHelper
{

    public static Task CreateTask(this MonoBehaviour mono, IEnumerator coroutine)
    {
        return new Task(mono, coroutine);
    }

}
