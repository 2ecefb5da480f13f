/// <summary>
/// Receives the outcome of a NetCallable on the main thread: SuccessCallback with the reply, or
/// FailCallback when no reply came.
/// </summary>
public interface NetCallableHandler
{
    void SuccessCallback(NetResponse response);

    void FailCallback();

    void FinalCallback();
}
