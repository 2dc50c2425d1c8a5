/*
 * Passes every read and write straight to global::INI.GlobalConfig, so code using this namespace
 * and code using the global INI work on the same settings. Each getter returns whatever that
 * object returns for the section and key, and hands the default through unchanged.
 */
namespace CS.Settings.INI
{
	/// <summary>
	/// Reads and writes the player's settings file (global::INI.GlobalConfig).
	/// </summary>
	public static class GlobalConfig
	{
		public static string Get(string section, string key, string defaultValue)
		{
			return global::INI.GlobalConfig.Get(section, key, defaultValue);
		}

		public static int GetInt(string section, string key, int defaultValue)
		{
			return global::INI.GlobalConfig.GetInt(section, key, defaultValue);
		}

		public static float GetFloat(string section, string key, float defaultValue)
		{
			return global::INI.GlobalConfig.GetFloat(section, key, defaultValue);
		}

		public static bool GetBool(string section, string key, bool defaultValue)
		{
			return global::INI.GlobalConfig.GetBool(section, key, defaultValue);
		}

		public static void Set(string section, string key, string value)
		{
			global::INI.GlobalConfig.Set(section, key, value);
		}

		public static void SetInt(string section, string key, int value)
		{
			global::INI.GlobalConfig.SetInt(section, key, value);
		}

		public static void SetFloat(string section, string key, float value)
		{
			global::INI.GlobalConfig.SetFloat(section, key, value);
		}

		public static void SetBool(string section, string key, bool value)
		{
			global::INI.GlobalConfig.SetBool(section, key, value);
		}

		public static void CopyFrom(global::INI source, string section, string key)
		{
			global::INI.GlobalConfig.CopyFrom(source, section, key);
		}

		public static void Save(bool force)
		{
			// The force flag is passed on unchanged; its effect is decided by
			// global::INI.GlobalConfig.Save.
			global::INI.GlobalConfig.Save(force);
		}
	}
}
