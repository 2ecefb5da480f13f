/*
 * Gives a label a black shadow copy one depth below it and keeps the shadow's text in step. It
 * reuses a child named "<name>_shadow" when one exists. Otherwise it clones this object, strips
 * this component from the clone, and parents the clone here.
 */
using UnityEngine;


[RequireComponent(typeof(UILabel))]
[ExecuteInEditMode]
public class UIShadowLabel : MonoBehaviour
{
    private UILabel mMainText;
    private UILabel mShadowText;

    void Start()
    {
        mMainText = GetComponent<UILabel>();

        if (mShadowText == null)
        {
            var child = transform.Find(string.Format("{0}_shadow", name));
            if (child != null)
            {
                mShadowText = child.GetComponent<UILabel>();
            }
            else
            {
                GameObject go = (GameObject)Instantiate(gameObject);
                // Removing the component stops the clone from making its own shadow when it
                // starts.
                DestroyImmediate(go.GetComponent<UIShadowLabel>());
                go.transform.parent = transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                go.name = string.Format("{0}_shadow", name);
                mShadowText = go.GetComponent<UILabel>();
                mShadowText.depth--;
                mShadowText.color = Color.black;       
            }
        }

        // Registered each time Start runs.
        mMainText.onChange += () => mShadowText.text = mMainText.text;
    }
}
