/*
 * Maps a ColorType to a fixed opaque Unity Color and turns colors into a bracketed lowercase hex
 * string. ColorFactory is an extension on ColorType, so calls read type.ColorFactory(). The
 * ColorType overload of ColorToString runs that lookup first and then formats the result, so both
 * paths give the same text for the same type.
 */
using UnityEngine;

public static class ColorUtil
{
    public static Color ColorFactory(this ColorType type)
    {
        switch (type)
        {
            //建筑物状态
            case ColorType.BuildNormal:
                // Components are normalized 0 to 1 floats and alpha is 1 in every case, so callers
                // can't get transparency from this table.
                return new Color(0.5882353f, 0.5882353f, 0.5882353f, 1);
            case ColorType.BuildOccupy:
                return new Color(0.5803922f, 0.15294118f, 0.15294118f, 1);

            case ColorType.Blue:
                return new Color(0, 0.28627452f, 0.75686276f, 1);
            case ColorType.DeepBlue:
                return new Color(0.1254902f, 0.22352941f, 0.32156864f, 1);
            case ColorType.Red:
                return new Color(1, 0.2627451f, 0.2627451f, 1);

            case ColorType.WhiteNormal:
                return Color.white;
            case ColorType.GreenHover:
                return Color.green;
            case ColorType.Gray:
                return Color.gray;
            case ColorType.DeepGray:
                return new Color(0.6f, 0.6f, 0.6f, 1);

            case ColorType.RedOutline:
                return new Color(0.3882353f, 0.11372549f, 0f, 1);
            case ColorType.GreenOutline:
                return new Color(0.023529412f, 0.22745098f, 0f, 1);
            case ColorType.LightGreenOutline:
                return new Color(0.09019608f, 0.42745098f, 0f, 1);
            case ColorType.YellowOutLine:
                return new Color(0.85490197f, 0.42352942f, 0.043137256f, 1);
            case ColorType.BrownOutline:
                return new Color(0.5254902f, 0.15294118f, 0f, 1);
            case ColorType.BlueOutline:
                return new Color(0f, 0.03529412f, 0.28627452f, 1);
            case ColorType.BlueBtnOutline:
                return new Color(0.16470589f, 0.34901962f, 0.44313726f, 1);
            case ColorType.GreenBtnOutline:
                return new Color(0.24705882f, 0.5686275f, 0.019607844f, 1);
            case ColorType.Brown:
                return new Color(0.54901963f, 0.41568628f, 0.27058825f, 1);
            // Several entries share values: MainTaskInfoRed matches Red, MainTaskInfoGreen matches
            // BlueBtnOutline, and DarkGreen matches GreenTitle, so changing one does not change
            // its twin.
            case ColorType.MainTaskInfoRed:
                return new Color(1f, 0.2627451f, 0.2627451f, 1);
            case ColorType.MainTaskInfoGreen:
                return new Color(0.16470589f, 0.34901962f, 0.44313726f, 1);
            case ColorType.TitleRedOutline:
                return new Color(0.7607843f, 0.26666668f, 0f, 1);
            case ColorType.GreenTitle:
                return new Color(0f, 0.43529412f, 0.46666667f, 1);
            case ColorType.RedOutlineDark:
                return new Color(0.22745098f, 0.105882354f, 0.023529412f, 1);
            case ColorType.Reddish:
                return new Color(0.52156866f, 0.23137255f, 0.23137255f, 1);
            case ColorType.RedBrown:
                return new Color(0.65882355f, 0.25490198f, 0.25490198f, 1);
            case ColorType.GrayBtnOutline:
                return new Color(0.2784314f, 0.2784314f, 0.2784314f, 1);
            case ColorType.PurpleBtnOutline:
                return new Color(0.6784314f, 0f, 0.7607843f, 1);
            case ColorType.DarkGreen:
                return new Color(0f, 0.43529412f, 0.46666667f, 1);
            case ColorType.RedNomal:
                return new Color(0.94509804f, 0.35686275f, 0.35686275f, 1);
            case ColorType.DarkRed:
                return new Color(0.54901963f, 0.27058825f, 0.27058825f, 1);
        }

        // Any ColorType without a case above falls through to white rather than failing.
        return Color.white;
    }

    public static string ColorToString(Color color)
    {
        // Each channel is scaled by 255, truncated toward zero and written as two lowercase hex
        // digits, and alpha is dropped: Color.white gives [ffffff], and a channel above 1 would
        // print three digits.
        string colorStr = string.Format("[{0}{1}{2}]", ((int)(color.r * 255)).ToString("x2"),
            ((int)(color.g * 255)).ToString("x2"), ((int)(color.b * 255)).ToString("x2"));

        return colorStr;
    }
    public static string ColorToString(ColorType type)
    {
        // Goes through ColorFactory, so an unmapped type formats as [ffffff].
        return ColorToString(ColorFactory(type));
    }
}
