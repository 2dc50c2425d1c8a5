using UnityEngine;

// Token: 0x02000A45 RID: 2629
// (Invoke) Token: 0x060044B7 RID: 17591
public delegate bool CanClickHandler(out CustomCursor canClick, out CustomCursor cantClick);
