/// <summary>
/// Kinds of UI or scene object; None is 0, the default value.
/// </summary>
public enum BJModelType
{
    None,
    UILabel,
    UIButton,
    UIInput,
    GameObject,
    UISprite,
}
