using Rewired;

using UnityEngine;

public class ErrorWindow : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
	    
    }
	
	// Update is called once per frame
	void Update ()
    {
	    
    }

    /// <summary>
    /// Hides the window by deactivating it. SetActive(true) shows it again.
    /// </summary>
    public void ClickOk()
    {
        gameObject.SetActive(false);
    }
}
