/*
 * Tracks registered non-zero tools and looks tools up by id or by type, with a useFind flag and a
 * movable-tool lookup by global id.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary> Manager for tools tracking </summary>
public interface IToolsService : IKitchenService, Initialization.IInitializable
{
	void RegisterNonZeroTool(Tool t);

	void UnRegisterNonZeroTool(Tool t);

	Tool GetNonZeroTool(int id, bool useFind = false);

	T FindTool<T>(int id) where T : Tool;

	List<T> FindTools<T>() where T : Tool;

	MovableTool GetMovableTool(int globalID);
}
