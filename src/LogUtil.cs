/// <summary>
/// 日志工具（GlobalData、HttpService 以 using static 引入）
/// </summary>
public static class LogUtil
{
}
