/*
 * Drop source kinds; only Airship, valued 2, is declared here.
 */
using UnityEngine;

public enum DropType
{
	Airship = 2
}
