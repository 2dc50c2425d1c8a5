/*
 * Shows a scrolling list of song names around the current song. LoadText stores the names, and
 * SetSong fills five cells with the songs from two before to two after the current one. PrevSong
 * and NextSong step the index with wraparound and animate the cells by one row, while an auxiliary
 * cell shows a further name. isMoving blocks new steps until the animation ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class RadioMP3Player : MonoBehaviour
{
    public float TimeBetweenSongChange = 1f;
    public RectTransform[] SongNameCells;
    public RectTransform AuxiliarySongNameCells;
    private string[] SongNames;
    private int ActualSong;

    public float PivotBetweenSongNames;
    public float YPositionOfFirst;
    private bool isMoving = false;

    public bool IsMoving => isMoving;

    private void Awake()
    {
        // Captures the first cell's starting height, replacing any value set in the inspector.
        YPositionOfFirst = SongNameCells[0].localPosition.y;
    }

    private void Update()
    {

    }

    public void ClearList()
    {
    }


    public void PrevSong()
    {
        if (isMoving)
            return;

        ActualSong = GetNumberSongFromActualPosition(-1);
        StartCoroutine(MoveAllSong(true));
    }

    public void NextSong()
    {
        if (isMoving)
            return;

        ActualSong = GetNumberSongFromActualPosition(1);
        StartCoroutine(MoveAllSong(false));
    }

    private IEnumerator MoveAllSong(bool DirectionUP)
    {
        isMoving = true;
        // Speed that covers one row in TimeBetweenSongChange. With a row of 30 and 1 second it is
        // 30, or -30 going down. The cells first jump by minus that amount, take their new names
        // from SetSong, then move back about 30 over the second.
        float moveDirection = ((DirectionUP) ? PivotBetweenSongNames : (-PivotBetweenSongNames)) * (1f / TimeBetweenSongChange);
        float counter = 0f;

        if (DirectionUP)
        {
            // Going up, the auxiliary cell starts one row above the first cell and shows the song
            // three after the current one. Going down, it starts six rows below and shows the song
            // three before.
            AuxiliarySongNameCells.localPosition = new Vector3(AuxiliarySongNameCells.localPosition.x, YPositionOfFirst + PivotBetweenSongNames);
            AuxiliarySongNameCells.gameObject.GetComponent<UnityEngine.UI.Text>().text = GetSongNameFromActualPosition(3);

            for (int i = 0; i < SongNameCells.Length; i++)
            {
                SongNameCells[i].localPosition = new Vector2(SongNameCells[i].localPosition.x, SongNameCells[i].localPosition.y - moveDirection);
            }
        }
        else
        {
            AuxiliarySongNameCells.localPosition = new Vector3(AuxiliarySongNameCells.localPosition.x, YPositionOfFirst - 6 * PivotBetweenSongNames);
            AuxiliarySongNameCells.gameObject.GetComponent<UnityEngine.UI.Text>().text = GetSongNameFromActualPosition(-3);

            for (int i = 0; i < SongNameCells.Length; i++)
            {
                SongNameCells[i].localPosition = new Vector2(SongNameCells[i].localPosition.x, SongNameCells[i].localPosition.y - moveDirection);
            }
        }

        SetSong(ActualSong);

        while (counter < TimeBetweenSongChange)
        {
            for (int i = 0; i < SongNameCells.Length; i++)
            {
                SongNameCells[i].localPosition = new Vector2(SongNameCells[i].localPosition.x, SongNameCells[i].localPosition.y + moveDirection * Time.deltaTime);
            }

            AuxiliarySongNameCells.localPosition = new Vector2(AuxiliarySongNameCells.localPosition.x, AuxiliarySongNameCells.localPosition.y + moveDirection * Time.deltaTime);

            counter += Time.deltaTime;
            yield return null;
        }

        // isMoving clears only after the frame ends, so steps in the final frame are still
        // rejected.
        yield return new WaitForEndOfFrame();
        isMoving = false;
    }


    /// <summary>
    /// Wraps the offset index into range. With 4 songs, index 0 and pivot -3 gives 1, and index 2
    /// and pivot 3 gives 5 % 4 = 1.
    /// </summary>
    public string GetSongNameFromActualPosition(int pivot = 0)
    {
        int result = ActualSong + pivot;

        while (result < 0)
        {
            result += SongNames.Length;
        }

        if (result >= SongNames.Length)
        {
            result %= SongNames.Length;
        }

        return SongNames[result];
    }

    public int GetNumberSongFromActualPosition(int pivot = 0)
    {
        int result = ActualSong + pivot;

        while (result < 0)
        {
            result += SongNames.Length;
        }

        if (result >= SongNames.Length)
        {
            result %= SongNames.Length;
        }

        return result;
    }



    public void SetSong(int number)
    {
        gameObject.SetActive(true);
        ActualSong = number;

        // i runs from -2 to 2 into cells 0 to 4, so at least five cells are needed. For example,
        // current song 0 of 4 fills the cells with songs 2, 3, 0, 1 and 2.
        for (int i = -2; i < 3; i++)
        {
            SongNameCells[i + 2].GetComponent<UnityEngine.UI.Text>().text = GetSongNameFromActualPosition(i);
        }
    }

    public void LoadText(string[] Names)
    {
        ClearList();
        SongNames = new string[Names.Length];

        for (int i = 0; i < Names.Length; i++)
        {
            // Keeps only the text after the last backslash, so a\b\song.mp3 becomes song.mp3.
            // Forward slashes are not split.
            string[] temp = Names[i].Split('\\');
            string SongName = temp[temp.Length - 1];
            SongNames[i] = SongName;
        }
    }
}
