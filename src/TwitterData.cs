/*
 * Keeps a Twitter user's access data across sessions in PlayerPrefs, under four keys. Start loads
 * the stored values into an access token response. A successful request token callback keeps the
 * response and opens the authorization page. A successful access token callback replaces the
 * in-memory response and writes its four fields. ResetUserData deletes the keys and reloads, which
 * leaves empty fields. The consumer key and secret are set in the inspector.
 */
using UnityEngine;

public class TwitterData : MonoBehaviour
{
    public string CONSUMER_KEY;
    public string CONSUMER_SECRET;

    /// <summary>
    /// All four keys are written together in OnAccessTokenCallback and deleted together in
    /// ResetUserData.
    /// </summary>
    private const string PLAYER_PREFS_TWITTER_USER_ID = "TwitterUserID";
    private const string PLAYER_PREFS_TWITTER_USER_SCREEN_NAME = "TwitterUserScreenName";
    private const string PLAYER_PREFS_TWITTER_USER_TOKEN = "TwitterUserToken";
    private const string PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET = "TwitterUserTokenSecret";

    /// <summary>
    /// Holds the last successful request token response; a failed callback leaves it as it was.
    /// </summary>
    public Twitter.RequestTokenResponse m_RequestTokenResponse;
    public Twitter.AccessTokenResponse m_AccessTokenResponse;

    void Start()
    {
        LoadTwitterUserInfo();
    }

    private void LoadTwitterUserInfo()
    {
        // A new object is made on every load, even when nothing is stored. GetString returns an
        // empty string for a missing key, so the fields end up empty, not null.
        m_AccessTokenResponse = new Twitter.AccessTokenResponse();

        m_AccessTokenResponse.UserId = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_ID);
        m_AccessTokenResponse.ScreenName = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME);
        m_AccessTokenResponse.Token = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_TOKEN);
        m_AccessTokenResponse.TokenSecret = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET);

        // Logs only when all four values are non-empty; otherwise the empty fields stay in place
        // without any message.
        if (!string.IsNullOrEmpty(m_AccessTokenResponse.UserId) &&
            !string.IsNullOrEmpty(m_AccessTokenResponse.ScreenName) &&
            !string.IsNullOrEmpty(m_AccessTokenResponse.Token) &&
            !string.IsNullOrEmpty(m_AccessTokenResponse.TokenSecret))
        {
            print("LoadTwitterUserInfo - succeeded" +
                "\n    UserId : " + m_AccessTokenResponse.UserId +
                "\n    ScreenName : " + m_AccessTokenResponse.ScreenName);
        }
    }

    /// <summary>
    /// Checks only that the keys exist, not their content, so a key stored with an empty string
    /// still counts.
    /// </summary>
    public bool UserDataIsNotNull()
    {
        return PlayerPrefs.HasKey(PLAYER_PREFS_TWITTER_USER_ID) &&
            PlayerPrefs.HasKey(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME) &&
            PlayerPrefs.HasKey(PLAYER_PREFS_TWITTER_USER_TOKEN) &&
            PlayerPrefs.HasKey(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET);
    }

    [ContextMenu("Reset UserData")]
    public void ResetUserData()
    {
        PlayerPrefs.DeleteKey(PLAYER_PREFS_TWITTER_USER_ID);
        PlayerPrefs.DeleteKey(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME);
        PlayerPrefs.DeleteKey(PLAYER_PREFS_TWITTER_USER_TOKEN);
        PlayerPrefs.DeleteKey(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET);
        // Reloads so the in-memory response matches the now empty prefs.
        LoadTwitterUserInfo();
    }

    public void OnRequestTokenCallback(bool success, Twitter.RequestTokenResponse response)
    {
        if (success)
        {
            print("OnRequestTokenCallback - succeeded");

            m_RequestTokenResponse = response;

            // The authorization page is opened with the request token.
            Twitter.API.OpenAuthorizationPage(response.Token);
        }
        else
        {
            print("OnRequestTokenCallback - failed.");
        }
    }

    public void OnAccessTokenCallback(bool success, Twitter.AccessTokenResponse response)
    {
        if (success)
        {
            print("OnAccessTokenCallback - succeeded" +
                "\n    UserId : " + response.UserId +
                "\n    ScreenName : " + response.ScreenName);

            m_AccessTokenResponse = response;

            // PlayerPrefs.Save is not called here, so these values reach disk when Unity next
            // writes prefs, for example on quit.
            PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_ID, response.UserId);
            PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME, response.ScreenName);
            PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_TOKEN, response.Token);
            PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET, response.TokenSecret);
        }
        else
        {
            print("OnAccessTokenCallback - failed.");
        }
    }

    public void OnPostTweet(bool success)
    {
        print("OnPostTweet - " + (success ? "succedded." : "failed."));
    }

}
