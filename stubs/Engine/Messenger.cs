// Stands in for the Messenger event hub whose listeners are the Callback delegates of Const/Define.cs.
using System;
using System.Collections.Generic;

public static class Messenger
{
    static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static void Cleanup() { eventTable.Clear(); }
}
