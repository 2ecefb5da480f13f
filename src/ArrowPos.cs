/// <summary>
/// Arrow position.
/// </summary>
public enum ArrowPos
{
    /// <summary>
    /// The left up.
    /// </summary>
    left_up,

    /// <summary>
    /// The right up.
    /// </summary>
    right_up,

    /// <summary>
    /// The left down.
    /// </summary>
    left_down,

    /// <summary>
    /// The right down.
    /// </summary>
    right_down,

    /// <summary>
    /// The up arrow.
    /// </summary>
    up_arrow,

    /// <summary>
    /// The down arrow.
    /// </summary>
    down_arrow
}
