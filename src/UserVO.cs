/*
 * A serializable user record whose field names match the login JSON that LoginPanel deserializes
 * into GlobalData.USERVO.
 */
using System;

[Serializable]
public class UserVO
{
    public string wsid;
    public string email;
    public string name;
    public int chapter;
    public int section;
    public int leftTime;
    public int point;
    public string avatar;
    public string skin;
    public string declar;
    public int level;
}
