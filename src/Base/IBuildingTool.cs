namespace Base
{
    /// 为了解决程序内部相互调用
    /// 使用interface为build及below
    /// 建筑下面的与相对建筑的调用
    /// 大量使用interface防止相互调用

    public interface IBuildingTool
    {
        /// <summary>
        /// Lets code below a building close it through this interface, so it need not know the
        /// building class.
        /// </summary>
        void Close();
    }
}
