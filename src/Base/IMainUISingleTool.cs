/*
 * Declares one interface whose single member is a parameterless Close.
 */
namespace Base
{ 
    ///  方便调用
    public interface IMainUISingleTool
    {
        void Close();
    }
}
