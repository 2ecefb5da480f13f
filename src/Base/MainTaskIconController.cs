/*
 * Fills a task icon by switching on one of three sprites, chosen by the icon type, and hiding the
 * other two. Resource icons use the knapsack item sprite format. Building and animal icons use the
 * building id as the sprite name and are centred for animals and decorations. Ship, role and
 * initial-building icons each build their own name pattern into the hit sprite.
 */
#region using

using System;
using UnityEngine;

#endregion

namespace Base
{
public class MainTaskIconController : LMonoBehaviour
{
	private UISprite resIcon;
    private UISprite buildIcon;
    private UISprite hitIcon;

    public MainTaskIconController(LSharpBehavior behavior) : base(behavior)
	{
		resIcon = mBehavior.GetSprite("ResIcon");
        buildIcon = mBehavior.GetSprite("BuildIcon");
        hitIcon = mBehavior.GetSprite("HitIcon");
	}

    public void Init(MainTaskIcon icon)
    {
        if (icon.IconType == MainTaskIconType.Res)
        {
            buildIcon.gameObject.SetActive(false);
            hitIcon.gameObject.SetActive(false);
            resIcon.gameObject.SetActive(true);
            // The resource sprite name comes from GlobalFormat.KnapsackItemFormat, the same
            // formatter used for knapsack items.
            resIcon.spriteName = GlobalFormat.KnapsackItemFormat(icon.IconID);
        }
        else if (icon.IconType == MainTaskIconType.Build || icon.IconType == MainTaskIconType.Animal)
        {
            hitIcon.gameObject.SetActive(false);
            resIcon.gameObject.SetActive(false);
            buildIcon.gameObject.SetActive(true);
            buildIcon.spriteName = icon.IconID.ToString();
            // The config is looked up for both types but only read for Build, to spot decorations.
            var config = BuildingManager.Instance.GetBuildingConfigByID(icon.IconID);
            if (icon.IconType == MainTaskIconType.Animal
                || (icon.IconType == MainTaskIconType.Build && config.Type == (int)BuildingType.Decoration))
            {
                // Animals and decorations are re-pivoted to the centre and placed at the origin.
                // The other buildings keep the prefab's pivot and position.
                buildIcon.pivot = UIWidget.Pivot.Center;
                buildIcon.transform.localPosition = Vector3.zero;
            }

            buildIcon.MakePixelPerfect();
        }
        else
        {
            // Every other type shows the hit sprite. A type that none of the inner branches
            // handles keeps whatever sprite name was set before.
            buildIcon.gameObject.SetActive(false);
            resIcon.gameObject.SetActive(false);
            hitIcon.gameObject.SetActive(true);

            if (icon.IconType == MainTaskIconType.Ship)
            {
                hitIcon.spriteName = string.Format("ship_{0}", icon.IconID);
            }
            else if (icon.IconType == MainTaskIconType.Role)
            {
                hitIcon.spriteName = string.Format("role_{0}", icon.IconID);
            }
            else if (icon.IconType == MainTaskIconType.InitBuild)
            {
                BuildingType type;
                // IconID is either a BuildingType value itself or a building config id whose Type
                // gives the BuildingType.
                if (Enum.IsDefined(typeof(BuildingType), icon.IconID))
                {
                    type = (BuildingType)icon.IconID;
                }
                else
                {
                    type = (BuildingType)BuildingManager.Instance.GetBuildingConfigByID(icon.IconID).Type;
                }
                // The enum name and the id are joined and lowercased, in the form "<type>_<id>".
                hitIcon.spriteName = string.Format("{0}_{1}", type, icon.IconID).ToLower();
            }
        }
        // This runs after every branch, even when the hit sprite is hidden.
        hitIcon.MakePixelPerfect();
    }
}
}
