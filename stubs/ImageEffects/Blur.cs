// Stands in for the Blur image effect on a camera; nothing is drawn, so only its enabled state is kept.
using UnityEngine;

public class Blur : MonoBehaviour
{
}
