/*
 * Wraps a list of RoomObj under a data property.
 */
using System.Collections.Generic;
public class RoomListObj
{

    public List<RoomObj> data {
        get;set;
    }


}
