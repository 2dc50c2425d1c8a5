/*
 * Exposes a CanExecuteAction flag and runs named actions, reporting completion through a callback.
 */
using System;

public interface IContextActionExecutable
{
    bool CanExecuteAction { get; }

    void InvokeContextAction(string actionName, Action completed);
}
