/*
 * Result envelope with success, message and a RoomObj as data.
 */
using Newtonsoft.Json;
using System;
public class ResultRoomObj
{
    public bool success;
    public String message;
    public RoomObj data;
}
