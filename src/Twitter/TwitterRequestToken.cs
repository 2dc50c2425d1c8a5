/*
 * Callback types for the Twitter flow: token callbacks get a success flag and the response, and
 * posting a tweet reports only success.
 */
using UnityEngine.Networking;
using System.Security.Cryptography;
using Configuration;
using Initialization;
using Shelter;
using UnityEngine;

namespace Twitter {
	public delegate void RequestTokenCallback(bool success, RequestTokenResponse response);

	public delegate void AccessTokenCallback(bool success, AccessTokenResponse response);
    
    public delegate void PostTweetCallback(bool success);
}
