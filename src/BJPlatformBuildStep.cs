/// <summary>
/// BJ platform build step.
/// </summary>
public enum BJPlatformBuildStep
{
    /// <summary>
    /// Implicit values 0 to 3 follow declared order, so reordering renumbers the steps.
    /// </summary>
    LSharpDLL, ABPack, AB2Zip, ABUpload
}
