/*
 * On each left mouse click, casts a ray from the main camera through the cursor and sends the
 * NavMeshAgent fetched at Start to the point the ray hits.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    private NavMeshAgent agent;

	// Use this for initialization
	void Start () {
        agent = GetComponent<NavMeshAgent>();
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                Vector3 pos = hit.point;
                agent.destination = pos;
                BJDebug.LogCR(pos+"  : "+agent.remainingDistance);
            }
        }        
	}
}
