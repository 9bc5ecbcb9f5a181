/// <summary>
/// 数据字典
/// </summary>
public class DictObj
{
    //主键
    public int id;
    //类型
    public string type;
    //编码
    public string code;
    //值
    public string value;
    //描述
    public string desc;
    //扩展数据
    public string extra;
    //顺序
    public int sort;

}
