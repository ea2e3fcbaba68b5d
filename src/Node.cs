/*
 * Node holds a position, an obstacle flag, two cost values and a parent link. PriorityQueue keeps
 * nodes in an ArrayList that is re-sorted by estimatedCost after every Push and Remove, so First
 * returns the cheapest node, or null when empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Node : IComparable {
    public Vector2 pos = Vector2.zero;
    public bool obstacle;
    public float nodeTotalCost = 1f;
    public Node parent;
    public float estimatedCost;
    public Node(Vector2 _pos) : base()
    {
        parent = null;
        pos = _pos;
    }
    /// <summary>
    /// Restores estimatedCost to 0, nodeTotalCost to 1 and clears the parent so a node can be
    /// reused; pos and obstacle are kept.
    /// </summary>
    public void reset()
    {
        estimatedCost = 0f;
        nodeTotalCost = 1f;
        parent = null;
    }
    /// <summary>
    /// Compares only estimatedCost, and the cast throws if obj is not a Node. Equal costs return 0,
    /// and ArrayList.Sort is unstable, so such nodes may change order between sorts.
    /// </summary>
    public int CompareTo(object obj)
    {
        Node other = (Node)obj;
        if (estimatedCost < other.estimatedCost)
        {
            return -1;
        }
        if (estimatedCost > other.estimatedCost)
        {
            return 1;
        }
        return 0;

    }
}

public class PriorityQueue {
    private ArrayList nodes = new ArrayList();
    public PriorityQueue() : base() {}
    public int Length
    {
        get
        {
            return nodes.Count;
        }
    }
    public bool Contains(object node)
    {
        return nodes.Contains(node);
    }
    public Node First()
    {
        if (nodes.Count > 0)
        {
            return (Node)nodes[0];
        }
        return null;
    }
    public void Push(Node node)
    {
        nodes.Add(node);
        nodes.Sort();
    }
    public void Remove(Node node)
    {
        nodes.Remove(node);
        nodes.Sort();

    }
}
