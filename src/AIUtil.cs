/*
 * Shared layer index for AI nodes and its bit mask: 1 << 13 is 8192.
 */
using UnityEngine;

public static class AIUtil
{
    public static int AINodesLayerIdx = 13;
    public static int AINodesLayerMask = 1 << AINodesLayerIdx;
}
