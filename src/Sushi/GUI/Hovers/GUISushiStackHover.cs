/*
 * Hover info for container, dummy and tool stacks. It activates itself and sets a header whose
 * localized text key and icon are derived from the stack type and idToCreate. The icon comes from
 * the matching component on the template fetched through the kitchen objects factory.
 */
using System;
using CS.GUI;
using UnityEngine;

namespace Sushi.GUI.Hovers
{
    public class GUISushiStackHover : GUIHoverInfoStackBase
    {
        [SerializeField]
        private GUISushiHoverHeader header;

        /// <summary>
        /// For Product and unknown types only an error is logged and the object's active state is
        /// left as it was. The header helpers, which throw for those types, are not called.
        /// </summary>
        public override void Show(Stack stack)
        {
            switch (stack.type)
            {
                case Stack.StackType.Container:
                case Stack.StackType.Dummy:
                case Stack.StackType.Tool:
                    gameObject.SetActive(true);

                    SetupHeader(GetHeaderLocId(stack), GetHeaderIcon(stack));

                    break;

                case Stack.StackType.Product:
                default:
                    Debug.LogError("UNIMPLEMENTED STACK TYPE");
                    break;
            }
        }

        private void SetupHeader(string locId, Sprite icon)
        {
            header.SetText(Localization.Get(locId));
            header.SetIcon(icon);
        }

        /// <summary>
        /// The key is a type prefix plus idToCreate. Example: a container stack with idToCreate 12
        /// gives container_12.
        /// </summary>
        private string GetHeaderLocId(Stack stack)
        {
            switch (stack.type)
            {
                case Stack.StackType.Container: return $"container_{stack.idToCreate}";
                case Stack.StackType.Dummy:     return $"dummy_{stack.idToCreate}";
                case Stack.StackType.Tool:      return $"tool_{stack.idToCreate}";
                case Stack.StackType.Product:
                default:                        throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Only the first sprite from GetIcon is kept and the second is discarded.
        /// </summary>
        private Sprite GetHeaderIcon(Stack stack)
        {
            PresentationUtils.GetIcon(GetTemplate(stack), out Sprite icon, out Sprite _);
            return icon;
        }

        /// <summary>
        /// Tool templates are fetched through GetDummyTemplate like dummies and differ only in the
        /// component taken from the template.
        /// </summary>
        private object GetTemplate(Stack stack)
        {
            switch (stack.type)
            {
                case Stack.StackType.Container:
                    return Game.KitchenServices.ObjectsFactory
                               .GetContainerTemplate(stack.idToCreate, false)
               .GetComponent<Container>();
                case Stack.StackType.Dummy:
                    return Game.KitchenServices.ObjectsFactory.GetDummyTemplate(stack.idToCreate)
               .GetComponent<DummyMovable>();
                case Stack.StackType.Tool:
                    return Game.KitchenServices.ObjectsFactory.GetDummyTemplate(stack.idToCreate)
               .GetComponent<Tool>();
                case Stack.StackType.Product:
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
