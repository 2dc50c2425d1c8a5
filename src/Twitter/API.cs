/*
 * Runs the OAuth 1.0a PIN flow and posting as Unity coroutines, which progress only when run with
 * StartCoroutine. GetRequestToken obtains a temporary token, OpenAuthorizationPage opens the
 * browser where the user gets a PIN, GetAccessToken trades the token and PIN for an access token,
 * and PostTweet uses that token to upload and post. Every request goes through Send, which signs
 * it, POSTs it and reports success and body to a lambda. Each public method then calls its own
 * callback once, with false on any failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Twitter
{
	/// <summary>
	/// PIN-based OAuth 1.0a login and posting with an image. Every request is signed with
	/// HMAC-SHA1; token responses come back form-encoded.
	/// </summary>
	public static class API
	{
		private const string RequestTokenURL = "https://api.twitter.com/oauth/request_token";
		private const string AuthorizeURL = "https://api.twitter.com/oauth/authorize";
		private const string AccessTokenURL = "https://api.twitter.com/oauth/access_token";
		private const string UploadMediaURL = "https://upload.twitter.com/1.1/media/upload.json";
		private const string PostTweetURL = "https://api.twitter.com/1.1/statuses/update.json";

		public static IEnumerator GetRequestToken(string consumerKey, string consumerSecret, RequestTokenCallback callback)
		{
			// oob asks for PIN-based verification instead of a redirect.
			Dictionary<string, string> oauth = new Dictionary<string, string> { { "oauth_callback", "oob" } };
			Dictionary<string, string> result = null;
			yield return Send(RequestTokenURL, consumerKey, consumerSecret, null, null, oauth, new Dictionary<string, string>(), (ok, body) => result = ok ? ParseForm(body) : null);
			// A failed request, or a body missing either token field, ends in a false callback
			// with null.
			if (result != null && result.ContainsKey("oauth_token") && result.ContainsKey("oauth_token_secret"))
			{
				callback(true, new RequestTokenResponse { Token = result["oauth_token"], TokenSecret = result["oauth_token_secret"] });
			}
			else
			{
				callback(false, null);
			}
		}

		public static void OpenAuthorizationPage(string requestToken)
		{
			Application.OpenURL(AuthorizeURL + "?oauth_token=" + Escape(requestToken));
		}

		public static IEnumerator GetAccessToken(string consumerKey, string consumerSecret, string requestToken, string pin, AccessTokenCallback callback)
		{
			Dictionary<string, string> oauth = new Dictionary<string, string> { { "oauth_verifier", pin } };
			Dictionary<string, string> result = null;
			// Signs with the request token but no token secret, so the HMAC key ends with a bare
			// &.
			yield return Send(AccessTokenURL, consumerKey, consumerSecret, requestToken, null, oauth, new Dictionary<string, string>(), (ok, body) => result = ok ? ParseForm(body) : null);
			if (result != null && result.ContainsKey("oauth_token") && result.ContainsKey("oauth_token_secret"))
			{
				string userId;
				string screenName;
				// user_id and screen_name are optional; a missing one leaves its property null.
				result.TryGetValue("user_id", out userId);
				result.TryGetValue("screen_name", out screenName);
				callback(true, new AccessTokenResponse { Token = result["oauth_token"], TokenSecret = result["oauth_token_secret"], UserId = userId, ScreenName = screenName });
			}
			else
			{
				callback(false, null);
			}
		}

		/// <summary>
		/// Uploads the image first and attaches its media id to the post.
		/// </summary>
		public static IEnumerator PostTweet(string text, Texture2D texture, string consumerKey, string consumerSecret, AccessTokenResponse response, PostTweetCallback callback)
		{
			// A null text is posted as an empty status.
			Dictionary<string, string> status = new Dictionary<string, string> { { "status", text ?? "" } };
			if (texture != null)
			{
				string mediaId = null;
				// The image is sent as base64 PNG in the form body, so it is part of the signed
				// parameters.
				Dictionary<string, string> media = new Dictionary<string, string> { { "media_data", Convert.ToBase64String(texture.EncodeToPNG()) } };
				yield return Send(UploadMediaURL, consumerKey, consumerSecret, response.Token, response.TokenSecret, new Dictionary<string, string>(), media, (ok, body) => mediaId = ok ? (string)JObject.Parse(body)["media_id_string"] : null);
				// If the upload fails or returns no media_id_string, the post is never sent.
				if (string.IsNullOrEmpty(mediaId))
				{
					callback(false);
					yield break;
				}
				status["media_ids"] = mediaId;
			}
			bool posted = false;
			yield return Send(PostTweetURL, consumerKey, consumerSecret, response.Token, response.TokenSecret, new Dictionary<string, string>(), status, (ok, body) => posted = ok);
			callback(posted);
		}

		/// <summary>
		/// POSTs the form parameters with an OAuth header; done gets whether the request succeeded
		/// and the response body.
		/// </summary>
		private static IEnumerator Send(string url, string consumerKey, string consumerSecret, string token, string tokenSecret, Dictionary<string, string> oauth, Dictionary<string, string> form, Action<bool, string> done)
		{
			// Writes into the caller's dictionary in place, so each call passes a fresh one.
			oauth["oauth_consumer_key"] = consumerKey;
			// A new nonce and the current Unix time in seconds make each signature unique.
			oauth["oauth_nonce"] = Guid.NewGuid().ToString("N");
			oauth["oauth_signature_method"] = "HMAC-SHA1";
			oauth["oauth_timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
			oauth["oauth_version"] = "1.0";
			if (!string.IsNullOrEmpty(token))
			{
				oauth["oauth_token"] = token;
			}
			// The base string takes every oauth and form pair, percent-encodes each, sorts them
			// ordinally as whole key=value strings and joins them with &.
			string parameters = string.Join("&", oauth.Concat(form).Select(p => Escape(p.Key) + "=" + Escape(p.Value)).OrderBy(p => p, StringComparer.Ordinal));
			string baseString = "POST&" + Escape(url) + "&" + Escape(parameters);
			using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Escape(consumerSecret) + "&" + Escape(tokenSecret))))
			{
				oauth["oauth_signature"] = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));
			}
			// The signature is added after signing, so it appears in the header but not in the
			// base string.
			string header = "OAuth " + string.Join(", ", oauth.Select(p => Escape(p.Key) + "=\"" + Escape(p.Value) + "\""));
			using (UnityWebRequest request = UnityWebRequest.Post(url, string.Join("&", form.Select(p => Escape(p.Key) + "=" + Escape(p.Value)))))
			{
				request.SetRequestHeader("Authorization", header);
				yield return request.SendWebRequest();
				bool ok = request.result == UnityWebRequest.Result.Success;
				if (!ok)
				{
					Debug.LogWarning("Twitter request failed: " + url + " - " + request.error);
				}
				// The body is passed only on success; on failure done gets null.
				done(ok, ok && request.downloadHandler != null ? request.downloadHandler.text : null);
			}
		}

		private static Dictionary<string, string> ParseForm(string body)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			// Pairs with no = or an empty key are dropped, and a repeated key keeps its last
			// value.
			foreach (string pair in (body ?? "").Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0)
				{
					values[Uri.UnescapeDataString(pair.Substring(0, eq))] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
				}
			}
			return values;
		}

		private static string Escape(string s)
		{
			// Null is encoded as an empty string.
			return Uri.EscapeDataString(s ?? "");
		}
	}
}
