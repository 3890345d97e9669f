/*
 * Describes one item's place in a list view: its zero-based index and the list's total count.
 */
using UnityEngine;
using MimeDex.Extensions;
using System;

namespace Game.Utilities.View
{
    public struct ListInfo
    {
        public int Index;
        public int Count;

        public ListInfo(int index, int count)
        {
            Index = index;
            Count = count;
        }
    }
}
