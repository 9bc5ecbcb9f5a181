/*
 * Holds a wsid, a list of cards and a toGroup1 flag.
 */
using System.Collections.Generic;

public class AnimPlayCardMsg
{
    public string wsid;
    public List<CardVO> cardList;
    public bool toGroup1;
}
