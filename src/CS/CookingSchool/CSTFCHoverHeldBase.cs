/*
 * Base for conditions about the clickable under the cursor or the movable the player holds; it
 * exposes both as properties. CheckIfItsOfId tests whether an object is of a given kind and, when
 * idsToTrue is non-empty, whether it has one of those ids. Subclasses override Check to apply this
 * test to Hovered or Held, while the base Check returns false.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CS.CookingSchool
{
	public class CSTFCHoverHeldBase : MonoBehaviour, ICookSchoolTaskFinishCondition
	{
		public int[] idsToTrue;

		public Clickable Hovered
		{
			get
			{
				return Game.KitchenServices.KitchenInput.CurrentHovered;
			}
		}

		public IMovable Held
		{
			get
			{
				return Player.Me.ActiveMovable;
			}
		}

		public virtual bool Check()
		{
			return false;
		}

		protected bool CheckIfItsOfId(IClickable clickable, ObjectType objectType)
		{
			// An empty idsToTrue accepts any id, so only the kind of object is checked.
			bool IdsContainsRequiredId(int id)
			{
				return idsToTrue.Length == 0 || idsToTrue.Contains(id);
			}

			switch (objectType)
			{
				// Each case casts to its own type; a null or an object of another type falls
				// through to false.
				case ObjectType.Product:
					var product = clickable as Product;
					if (product != null)
					{
						return IdsContainsRequiredId(product.ID);
					}
					break;
				case ObjectType.ProductPart:
					var productPart = clickable as ProductPart;
					if (productPart != null)
					{
						return IdsContainsRequiredId(productPart.ID);
					}
					break;
				// Stack, WorkStand and UniqueClickable never match and give false, as does any
				// kind not listed.
				case ObjectType.Stack:
					break;
				case ObjectType.Container:
					var container = clickable as Container;
					if (container != null)
					{
						return IdsContainsRequiredId(container.id);
					}
					break;
				case ObjectType.MovableTool:
					var movableTool = clickable as MovableTool;
					if (movableTool != null)
					{
						return IdsContainsRequiredId(movableTool.id);
					}
					break;
				case ObjectType.BoxOfStuff:
					var boxOfStuff = clickable as BoxOfStuff;
					if (boxOfStuff != null)
					{
						return IdsContainsRequiredId(boxOfStuff.id);
					}
					break;
				case ObjectType.WorkStand:
					break;
				case ObjectType.UniqueClickable:
					break;
				case ObjectType.DummyMovable:
					var dummyMovable = clickable as DummyMovable;
					if(dummyMovable != null)
					{
						return IdsContainsRequiredId(dummyMovable.id);
					}
					break;
				default:
					break;
			}
			return false;
		}
	}
}
