using UnityEngine;

/// <summary>
/// Short access to the scene's managers.
/// </summary>
public static class ioo
{
    private static ResourceManager resourceManager_ = null;

    /// <summary>
    /// The scene's ResourceManager, looked up once it exists.
    /// </summary>
    public static ResourceManager resourceManager
    {
        get
        {
            if (resourceManager_ == null)
            {
                resourceManager_ = Object.FindObjectOfType<ResourceManager>();
            }
            return resourceManager_;
        }
    }
}
