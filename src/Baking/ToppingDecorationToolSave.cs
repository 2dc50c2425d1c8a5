/*
 * Adds the tool's loose product ID and grams to the base tool save, and after loading hands this
 * save to the restored tool's AfterLoadApply.
 */
using UnityEngine;

namespace Baking
{
	public class ToppingDecorationToolSave : ToolSave
	{
		public int LooseProductID;

		public float LooseProductGrams;

		public override MovableSave Set(IMovable movable)
		{
			base.Set(movable);
			ToppingDecorationTool toppingDecorationTool = (ToppingDecorationTool)movable;
			LooseProductID = toppingDecorationTool.LooseProductID;
			LooseProductGrams = toppingDecorationTool.LooseProductGrams;
			return this;
		}

		public override IMovable AfterLoadMovable()
		{
			IMovable movable = base.AfterLoadMovable();
			((ToppingDecorationTool)movable).AfterLoadApply(this);
			return movable;
		}
	}
}
