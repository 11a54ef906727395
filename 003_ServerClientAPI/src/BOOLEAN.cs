/*
 * Names the integers 0 and 1 for use as false and true flags.
 */
using UnityEngine;

// Bool値構造体
internal class BOOLEAN
{
	public const int FALSE = 0;
	public const int TRUE = 1;
}
