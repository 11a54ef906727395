/*
 * Reports whether a status is active for a diver index and exposes a description prefab.
 */
using UnityEngine;

public interface IDiverBadStatus
{
	bool IsActive(int diverIndex);
	GameObject DescriptionObjectPrefab {get;}
}
