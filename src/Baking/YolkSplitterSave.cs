/*
 * Extends the container save with whether a container was attached and that container's global id.
 * After load, it hands itself to the splitter so that reattachment can be scheduled.
 */
using UnityEngine;

namespace Baking
{
	public class YolkSplitterSave : ContainerSave
	{
		public bool attachedSplitter;
		public int attachedYolkSplitterContainerGlobalId;

		public override MovableSave Set(IMovable movable)
		{
			base.Set(movable);
			YolkSplitter yolkSplitter = movable as YolkSplitter;
			// A movable that is not a YolkSplitter keeps only the base fields, with the flags left
			// at their defaults.
			if (yolkSplitter == null)
			{
				return this;
			}

			if (yolkSplitter.AttachedYolkSplitterContainer != null)
			{
				attachedSplitter = true;
				attachedYolkSplitterContainerGlobalId = yolkSplitter.AttachedYolkSplitterContainer.GlobalId;
			}
			else
			{
				attachedSplitter = false;
			}

			return this;
		}

		public override IMovable AfterLoadMovable()
		{
			// The cast throws if the base returns anything other than a YolkSplitter.
			YolkSplitter movable = (YolkSplitter)base.AfterLoadMovable();
			movable.ApplyLoad(this);
			return movable;
		}
	}
}
