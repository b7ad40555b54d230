/*
 * Provides two small helpers: an extension telling whether a GameObject is active in the
 * hierarchy, and a friend record whose online flag and room name yield a status and a text line.
 */
using UnityEngine;
#pragma warning disable 1591


public static class GameObjectExtensions
{
    public static bool GetActive(this GameObject target)
    {
        return target.activeInHierarchy;
    }
}


public class FriendInfo
{
    public string Name { get; protected internal set; }
    public bool IsOnline { get; protected internal set; }
    public string Room { get; protected internal set; }

    public bool IsInRoom
    {
        get { return IsOnline && !string.IsNullOrEmpty(this.Room); }
    }

    public override string ToString()
    {
        // Example: a friend who is online with an empty Room prints "on master", since IsInRoom
        // also needs a non-empty room.
        return string.Format("{0}\t is: {1}", this.Name, !this.IsOnline ? "offline" : this.IsInRoom ? "playing" : "on master");
    }
}
