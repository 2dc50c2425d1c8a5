/*
 * Keeps one selected item among a list of selection lockers, like a radio group. Init rewires each
 * locker's Button so that a click calls that locker's Select. It also subscribes to the locker's
 * OnSelect event, whose handler records the item and deselects the others. Awake initializes once,
 * and OnEnable then replays a click on the remembered item or, before any choice, on the default
 * button. InitDynamically swaps in a new list at runtime and runs Init again, so extra click
 * actions must be added after Init, because Init clears runtime listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI
{
    public class GUIButtonGroup : MonoBehaviour
    {
	    [SerializeField] private List<GUISelectionAnimatorLocker> buttons;
	    [SerializeField] private Button defaultElement;
		public Button DefaultElement { get { return defaultElement; } set { defaultElement = value; } }
		
		private bool initialized;

        public GUISelectionAnimatorLocker SelectedItem { get; private set; }
		/// <summary>
		/// IndexOf gives -1 while SelectedItem is null, so SelectNext then asks for index 0.
		/// </summary>
		public int SelectedIndex => buttons.IndexOf(SelectedItem);
	    public int ButtonsCount => buttons.Count;
	    public IEnumerable<Selectable> Selectables => buttons.Select(x => x.GetComponent<Selectable>());
		
		void Awake()
		{
			CheckInit();
		}

        void OnEnable()
        {
	        ClickOnDefault();
        }

	    void ClickOnDefault()
	    {
		    if (SelectedItem == null)
		    {
			    // DefaultElement must be assigned whenever nothing has been selected yet.
			    DefaultElement.onClick.Invoke();
		    }
		    else
		    {
			    SelectedItem.GetComponent<Button>().onClick.Invoke();
		    }
	    }
	    
	    void SelectDefault()
	    {
		    if (SelectedItem == null)
		    {
			    DefaultElement.Select();
		    }
		    else
		    {
			    SelectedItem.Select();
		    }
	    }

	    protected void CheckInit()
	    {
		    if (initialized)
			    return;
			
		    Init();
	    }
	    
	    private void Init()
	    {
		    initialized = true;
		    foreach (var button in buttons)
		    {
			    // Removing first keeps a second Init from subscribing the handler twice.
			    button.OnSelect -= OnElementSelected;
			    button.OnSelect += OnElementSelected;
			    var buttonComponent = button.GetComponent<Button>();
			    // This drops every runtime listener, including ones from AddListenerToButtons, so
			    // those must be added after Init.
			    buttonComponent.onClick.RemoveAllListeners();
			    buttonComponent.onClick.AddListener(button.Select);
		    }
	    }

	    void OnElementSelected(GUISelectionAnimatorLocker e)
	    {
		    SelectedItem = e;
		    foreach (var button in buttons)
		    {
			    if (button != e)
				    button.Deselect();
		    }
	    }
	    
	    public void SelectIndex(int index)
	    {
		    CheckInit();
		    buttons[index].Select();
	    }

	    public void SelectPrevious()
	    {
		    // With three buttons and item 0 selected, this passes -1 and 3 to Utils.Mod; with
		    // nothing selected it passes -2.
		    SelectIndex(LanleTix.Utils.Mod(SelectedIndex - 1, ButtonsCount));
	    }

	    public void SelectNext()
	    {
		    SelectIndex(LanleTix.Utils.Mod(SelectedIndex + 1, ButtonsCount));
	    }

	    public void AddListenerToButtons(UnityAction action)
	    {
		    CheckInit();
			
		    foreach (var element in buttons)
		    {
			    element.GetComponent<Button>().onClick.AddListener(action);
		    }
	    }

		/// <param name="gameObjects">Not sorted</param>
		public void InitDynamically(List<GameObject> gameObjects, GameObject defaultObject, bool clickOnStart = true, params UnityAction[] actions)
		{
			buttons = gameObjects.Select(x => x.GetComponent<GUISelectionAnimatorLocker>()).ToList();
			DefaultElement = defaultObject.GetComponent<Button>();
			// Cleared so the start click falls back to the new default rather than to an item from
			// the old list.
			SelectedItem = null;
			// Called directly rather than through CheckInit because the flag is already set after
			// the first Init, and the new list still needs wiring.
			Init();

			foreach (var action in actions)
			{
				AddListenerToButtons(action);
			}

			if (clickOnStart)
				ClickOnDefault();
			else
				SelectDefault();
		}
    }
}
