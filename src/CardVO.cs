/// <summary>
/// One card's fields, used in room, player and message card lists.
/// </summary>
public class CardVO
{
    public string code;
    public string name;
    public string desc;
    public int status; //1正常牌2正在拿牌/打牌中3被翻开
    public bool fresh;
    public string color;
}
