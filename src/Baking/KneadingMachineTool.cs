/*
 * Defines the attachments a kneading machine accepts. Each subclass supplies only its tool type,
 * and on every property read the base looks up that type's definition in the baking configuration.
 * That lookup gives the consistency range and ID that the stand checks dough against.
 */
namespace Baking
{
    using Newtonsoft.Json;
    using UnityEngine;

    public abstract class KneadingMachineTool : MonoBehaviour
    {
        public float LowerConsistencyCheck => Game.Configurations.Baking.Common.FindKneadingMachineToolsDefinition(ToolType).LowerConsistencyCheck;
        public float UpperConsistencyCheck => Game.Configurations.Baking.Common.FindKneadingMachineToolsDefinition(ToolType).UpperConsistencyCheck;
        public int ID => Game.Configurations.Baking.Common.FindKneadingMachineToolsDefinition(ToolType).ID;
        public abstract KneadingMachineToolsType ToolType { get; }
    }

    public class Beater : KneadingMachineTool
    {
        public override KneadingMachineToolsType ToolType => KneadingMachineToolsType.Beater;
    }

    public class Hook : KneadingMachineTool
    {
        public override KneadingMachineToolsType ToolType => KneadingMachineToolsType.Hook;
    }

    public class Whisk : KneadingMachineTool
    {
        public override KneadingMachineToolsType ToolType => KneadingMachineToolsType.Whisk;
    }
}
