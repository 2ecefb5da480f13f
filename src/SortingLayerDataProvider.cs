/// <summary>
/// 层级与层级深度
/// </summary>
public enum SORTINGLAYER
{
    /// <summary>
    /// Keep these values in line with the sorting layers set up in the Unity project.
    /// </summary>
    Load = 0,
    Building = 1
}


/// <summary>
/// Dragging is 1, so a dragged object draws above Normal objects on the same layer.
/// </summary>
public enum SORTINGORDER
{
    Normal = 0,
    Dragging = 1
}
