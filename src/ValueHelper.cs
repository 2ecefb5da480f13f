/// <summary>
/// Parses an integer string, giving int.MinValue instead of throwing when parsing fails, including
/// on null.
/// </summary>
public static class ValueHelper
{
    /**
     *   @brief      把字符串转换为int值
     *   如果不成功，返回int.MinValue
     */
    public static int IntPrase(string key)
    {
        int ret = -1;
        if (!int.TryParse(key, out ret))
        {
            ret = int.MinValue;
        }
        return ret;
    }
}
