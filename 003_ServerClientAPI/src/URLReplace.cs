/*
 * Substitutes {name} placeholders in URLs. TargetChange replaces one placeholder only within the
 * fragment or the query, through the UriBuilder property named after the enum value. ForceChange
 * replaces each key anywhere in the string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class URLReplace {
	public enum ReplaceTarget {
		Fragment,
		Query
	}

	//----------------------------------------//

	public static string TargetChange (string url, URLReplace.ReplaceTarget target_place, string old, string @new) {
		System.UriBuilder uriBuilder = new System.UriBuilder (url);

		var target = uriBuilder.GetType ().GetProperty (Enum.GetName (typeof (URLReplace.ReplaceTarget), target_place));
		string value = (string)target.GetValue (uriBuilder, null);
		// The getter's leading '#' or '?' is removed before unescaping, and setting the property
		// adds the delimiter back.
		value = System.Uri.UnescapeDataString (value.Length > 0 ? value.Remove (0, 1) : value);
		target.SetValue (uriBuilder, value.Replace ("{" + old + "}", @new), null);

		return System.Uri.UnescapeDataString (uriBuilder.Uri.AbsoluteUri);
	}
	
	public static string ForceChange (string url, Dictionary<string, string> changes) {
		foreach (var before_after in changes) {
			url = url.Replace ("{" + before_after.Key + "}", before_after.Value);
		}

		return url;
	}
}
