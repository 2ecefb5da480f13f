/*
 * Color choices numbered 0 to 29 without gaps, so each value can index a matching table position.
 * Red is 0 and thus what an unset field reads as.
 */
using UnityEngine;

/// <summary>
/// Color type. //与ColorTools中的对应
/// </summary>
public enum ColorType
{
    Red = 0, WhiteNormal = 1, GreenHover = 2, Gray = 3, RedOutline = 4, GreenOutline = 5, LightGreenOutline = 6,
    YellowOutLine = 7, BuildNormal = 8, BuildOccupy = 9, BrownOutline = 10, BlueOutline = 11, Brown = 12,
    Blue = 13, DeepBlue = 14, MainTaskInfoRed = 15, MainTaskInfoGreen = 16, RedOutlineDark = 17, RedNomal = 18,
    Reddish = 19, RedBrown = 20, BlueBtnOutline = 21, GreenBtnOutline = 22, GrayBtnOutline = 23, PurpleBtnOutline = 24,
    DeepGray = 25, DarkGreen = 26, TitleRedOutline = 27, GreenTitle = 28, DarkRed = 29
}
