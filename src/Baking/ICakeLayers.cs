/*
 * Stack of cake layers with top and bottom access, and push and pop with matching Can queries.
 * Events fire for each push and pop, and layers can be searched top-down by subtype.
 */
namespace Baking
{
	using System;
	using System.Collections.Generic;

	public interface ICakeLayers
	{
		int LayersCount { get; }
		CakeLayer TopLayer { get; }
		CakeLayer BottomLayer { get; }
		IReadOnlyList<CakeLayer> Layers { get; }

		event Action<CakeLayer> LayerPushed;
		event Action<CakeLayer> LayerPopped;

		List<T> FindLayersTopDown<T>() where T : CakeLayer;
		T FindLayerTopDown<T>() where T : CakeLayer;
		bool CanPushLayer(CakeLayer cake);
		bool CanPopLayer();
		void PushLayer(CakeLayer productLayer);
		CakeLayer PopLayer();
	}
}
