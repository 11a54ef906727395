/*
 * Only holds an Inspector-assigned list of UITexture references and has no behaviour.
 */
using UnityEngine;
using System.Collections.Generic;

public class frend_cursor : MonoBehaviour {
	[SerializeField] private List< UITexture > imageList;


	public frend_cursor() {}
}
