using Baking;
using UnityEngine;

// Token: 0x0200068E RID: 1678
public interface ICakeCoveringInstantable
{
    // Token: 0x06003720 RID: 14112
    CakeCoveringDefinition GetInstance();
}
