/*
 * Holds four serialized GameObject references, one per direction: up, down, left and right.
 */
using UnityEngine;

public class BreakAroundParts : MonoBehaviour
{
	[SerializeField]
	public GameObject up;

	[SerializeField]
	public GameObject down;

	[SerializeField]
	public GameObject left;

	[SerializeField]
	public GameObject right;
}
