// Stand-in for Steamworks.NET: the Steam client is not running, so Init fails and no callback ever fires.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamAPI
	{
		/// <summary>No Steam client on this machine.</summary>
		public static bool Init()
		{
			return false;
		}

		public static bool IsSteamRunning()
		{
			return false;
		}

	}

	public struct CSteamID : IEquatable<CSteamID>
	{
		public static readonly CSteamID Nil = new CSteamID(0);

		public ulong m_SteamID;

		public CSteamID(ulong id)
		{
			m_SteamID = id;
		}

		public bool IsValid()
		{
			return m_SteamID != 0;
		}

		public bool Equals(CSteamID other)
		{
			return m_SteamID == other.m_SteamID;
		}

		public override bool Equals(object obj)
		{
			return obj is CSteamID other && Equals(other);
		}

		public override int GetHashCode()
		{
			return m_SteamID.GetHashCode();
		}

		public override string ToString()
		{
			return m_SteamID.ToString();
		}

		public static bool operator ==(CSteamID a, CSteamID b)
		{
			return a.m_SteamID == b.m_SteamID;
		}

		public static bool operator !=(CSteamID a, CSteamID b)
		{
			return a.m_SteamID != b.m_SteamID;
		}
	}

	public static class SteamUser
	{
		/// <summary>Nobody is logged on: the nil id.</summary>
		public static CSteamID GetSteamID()
		{
			return CSteamID.Nil;
		}

	}

	public enum EGamepadTextInputMode
	{
		k_EGamepadTextInputModeNormal = 0,
		k_EGamepadTextInputModePassword = 1
	}

	public enum EGamepadTextInputLineMode
	{
		k_EGamepadTextInputLineModeSingleLine = 0,
		k_EGamepadTextInputLineModeMultipleLines = 1
	}

	public struct GamepadTextInputDismissed_t
	{
		public uint m_unSubmittedText;
	}

	public static class SteamUtils
	{
		public static bool IsSteamInBigPictureMode()
		{
			return false;
		}

		public static bool IsSteamRunningOnSteamDeck()
		{
			return false;
		}

		/// <summary>No overlay keyboard without the client.</summary>
		public static bool ShowGamepadTextInput(EGamepadTextInputMode inputMode, EGamepadTextInputLineMode lineInputMode, string description, uint charMax, string existingText)
		{
			return false;
		}

		public static bool GetEnteredGamepadTextInput(out string text, uint textLength)
		{
			text = string.Empty;
			return false;
		}
	}

	/// <summary>A registered handler for a Steam callback; the absent client never dispatches one.</summary>
	public sealed class Callback<T> : IDisposable where T : struct
	{
		public delegate void DispatchDelegate(T param);

		private static readonly List<Callback<T>> registered = new List<Callback<T>>();
		private DispatchDelegate handler;

		private Callback(DispatchDelegate handler)
		{
			this.handler = handler;
			registered.Add(this);
		}

		public static Callback<T> Create(DispatchDelegate func)
		{
			return new Callback<T>(func);
		}

		public void Unregister()
		{
			handler = null;
			registered.Remove(this);
		}

		public void Dispose()
		{
			Unregister();
		}

		/// <summary>Hands a callback to every registered handler, as the client would.</summary>
		internal static void Dispatch(T param)
		{
			foreach (var callback in registered.ToArray())
			{
				callback.handler?.Invoke(param);
			}
		}
	}
}
