/*
 * Contract for a turn call taking a count, a turn and a BlockObject callback.
 */
using UnityEngine;
using System;


public interface ITurnQuick
{
    void TurnQuick (int count, int turn, Action<BlockObject> showEffect);
}
