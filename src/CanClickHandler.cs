/*
 * Delegate answering whether a click is allowed, passing out two cursors named canClick and
 * cantClick.
 */
using UnityEngine;

public delegate bool CanClickHandler(out CustomCursor canClick, out CustomCursor cantClick);
