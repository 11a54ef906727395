/*
 * Serializable UnityEvent carrying a footer tab id, so its listeners can be assigned in the
 * Inspector.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class FooterChangeEvent : UnityEvent<FooterRoot.TAB_ID>
{
}
