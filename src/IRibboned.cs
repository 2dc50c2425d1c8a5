/*
 * Ribbon state read through Ribboned, with calls to turn it on or off and a Click action.
 */
using UnityEngine;

public interface IRibboned
{
	bool Ribboned { get; }

	void RibbonOn();

	void RibbonOff();

	void Click();
}
