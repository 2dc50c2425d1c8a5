// Stand-in for the Unity engine: SystemInfo reports this machine's processor, memory and system; there is no graphics device.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum DeviceType
	{
		Unknown = 0,
		Handheld = 1,
		Console = 2,
		Desktop = 3
	}

	public enum OperatingSystemFamily
	{
		Other = 0,
		MacOSX = 1,
		Windows = 2,
		Linux = 3
	}

	public static class SystemInfo
	{
		public const string unsupportedIdentifier = "n/a";

		private static string processorName;
		private static string uniqueId;

		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }

		public static OperatingSystemFamily operatingSystemFamily
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
				{
					return OperatingSystemFamily.Windows;
				}
				if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
				{
					return OperatingSystemFamily.MacOSX;
				}
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
				{
					return OperatingSystemFamily.Linux;
				}
				return OperatingSystemFamily.Other;
			}
		}

		public static int processorCount { get { return Environment.ProcessorCount; } }

		/// <summary>The model name from /proc/cpuinfo where there is one, else the architecture.</summary>
		public static string processorType
		{
			// Unlike Unity, this reads the first "model name" line of /proc/cpuinfo and otherwise
			// keeps the architecture name. The result is cached after the first call.
			get
			{
				if (processorName == null)
				{
					processorName = RuntimeInformation.ProcessArchitecture.ToString();
					try
					{
						if (File.Exists("/proc/cpuinfo"))
						{
							foreach (string line in File.ReadLines("/proc/cpuinfo"))
							{
								if (line.StartsWith("model name", StringComparison.Ordinal))
								{
									int colon = line.IndexOf(':');
									processorName = line.Substring(colon + 1).Trim();
									break;
								}
							}
						}
					}
					catch (IOException)
					{
					}
					catch (UnauthorizedAccessException)
					{
					}
				}
				return processorName;
			}
		}

		/// <summary>
		/// This is always 0 here, whereas Unity reports the processor frequency in MHz.
		/// </summary>
		public static int processorFrequency { get { return 0; } }

		/// <summary>Memory in megabytes.</summary>
		public static int systemMemorySize
		{
			// This uses the garbage collector's available-memory limit, not the installed RAM that
			// Unity reports.
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024L * 1024L)); }
		}

		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " " + RuntimeInformation.RuntimeIdentifier; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }

		/// <summary>A hash of this machine's name and user, the same on every run.</summary>
		public static string deviceUniqueIdentifier
		{
			// Unlike Unity's hardware-based value, this one changes with the user name or the OS
			// description.
			get
			{
				if (uniqueId == null)
				{
					byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName + "/" + RuntimeInformation.OSDescription));
					StringBuilder sb = new StringBuilder();
					foreach (byte b in hash)
					{
						sb.Append(b.ToString("x2"));
					}
					uniqueId = sb.ToString();
				}
				return uniqueId;
			}
		}

		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static string graphicsDeviceVendor { get { return "Unity Technologies"; } }
		public static string graphicsDeviceVersion { get { return "NULL 1.0 [1.0]"; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static UnityEngine.Rendering.GraphicsDeviceType graphicsDeviceType { get { return UnityEngine.Rendering.GraphicsDeviceType.Null; } }
		public static int graphicsMemorySize { get { return 0; } }
		public static int graphicsShaderLevel { get { return 50; } }
		public static bool graphicsMultiThreaded { get { return false; } }
		public static int maxTextureSize { get { return 16384; } }
		public static bool supportsComputeShaders { get { return false; } }
		public static bool supportsInstancing { get { return false; } }
		public static bool supportsShadows { get { return false; } }
		public static bool supportsAudio { get { return false; } }
		public static int supportedRenderTargetCount { get { return 8; } }
		public static float batteryLevel { get { return -1f; } }
	}
}

namespace UnityEngine.Rendering
{
	/// <summary>
	/// This enum holds only some of Unity's device types.
	/// </summary>
	public enum GraphicsDeviceType
	{
		Direct3D11 = 2,
		Null = 4,
		OpenGLES2 = 8,
		OpenGLES3 = 11,
		Metal = 16,
		OpenGLCore = 17,
		Direct3D12 = 18,
		Vulkan = 21
	}
}
