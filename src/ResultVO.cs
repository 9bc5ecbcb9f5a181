/// <summary>
/// 后台结果处理VO
/// </summary>
public class ResultVO
{
    /// <summary>
    /// data stays untyped, and callers reserialize it into the type they expect.
    /// </summary>
    public bool success;
    public string message;
    public object data;
}
