/*
 * Drives a recording setup: each frame it keeps the player disabled and the cursor unlocked, and
 * reads keypad keys to toggle the cursor, switch off depth of field or move its focus plane.
 * ClickSelect reads two numbers from UI text, shows the matching prepared object and fires a
 * numbered camera trigger. The window is hidden only when both steps succeed.
 */
using TMPro;
using UnityStandardAssets.CinematicEffects;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneRecordSetter : MonoBehaviour
{
    public Animator camAnimator;

    public Player player;

    public GameObject[] PreparedObject;

    [SerializeField] private int lastAnimID = 1;

    public TextMeshProUGUI camAnimID;

    public TextMeshProUGUI presetID;

    public GameObject GUIMain;
    public GameObject Window;

    public DepthOfField dof;

    private void Start()
    {
    }

    private void Update()
    {
        // Set again every frame, so anything that re-enables the player or locks the cursor is
        // undone on the next frame.
        player.enabled = false;
        Cursor.lockState = CursorLockMode.None;
        if (Input.GetKeyDown(KeyCode.Keypad1)) Debug.developerConsoleVisible = false;

        if (Input.GetKeyDown(KeyCode.Keypad3))
        {
            dof.quality = 0; 
            dof.enabled = false;
        }

        if (Input.GetKeyDown(KeyCode.Keypad0))
        {
            if (Cursor.visible)
                Cursor.visible = false;
            else
                Cursor.visible = true;
        }

        // Holding a key moves the focus plane by 0.1 per second; holding Plus for 2 seconds adds
        // 0.2.
        if (Input.GetKey(KeyCode.KeypadPlus)) dof.focusPlane += Time.deltaTime / 10;
        if (Input.GetKey(KeyCode.KeypadMinus)) dof.focusPlane -= Time.deltaTime/10;
    }

    public bool StartCamAnimation(int id)
    {
        if (camAnimator == null)
        {
            Debug.LogError("camAnimator isn't attached");
            return false;
        }
        try
        {
            camAnimator.SetTrigger("CamAnim" + id);
            // Only reached when SetTrigger returns normally, so startLastAnim replays the last
            // such id, or 1 by default.
            lastAnimID = id;
            return true;
        }
        catch
        {
            Debug.LogError("CamAnim" + id + ": doesn't exist");
            return false;
        }
    }

    public void startLastAnim()
    {
        camAnimator.SetTrigger("CamAnim" + lastAnimID);
    }

    public bool SetGameObjects(int id)
    {
        // Every object is hidden first, so an id outside the array leaves all of them hidden.
        foreach (GameObject item in PreparedObject)
        {
            item.SetActive(false);
        }
        try
        {
            PreparedObject[id].SetActive(true);
            return true;
        }
        catch
        {
            Debug.LogError("PreparedObject with id: " + id + " doesn't exist");
            return false;
        }
    }

    public void ClickSelect()
    {
        int camAnimID_num;
        int presetID_num;
        try
        {
            camAnimID_num = int.Parse(camAnimID.text);
            presetID_num  = int.Parse(presetID.text);
        }
        catch
        {
            Debug.Log("Incorrect value in number field/fields");
            return;
        }
        // The preset is switched before the animation starts, so a failed animation still leaves
        // the new preset shown and the window open.
        if (!SetGameObjects(presetID_num)) return;
        if (!StartCamAnimation(camAnimID_num)) return;
        Window.SetActive(false);
    }
}
