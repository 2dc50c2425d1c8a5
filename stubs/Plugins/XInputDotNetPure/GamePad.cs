// Stand-in for XInputDotNetPure: no XInput pad is connected; vibration requests are only remembered.
namespace XInputDotNetPure
{
	public enum PlayerIndex
	{
		One,
		Two,
		Three,
		Four
	}

	public struct GamePadState
	{
	}

	public static class GamePad
	{
		private static readonly float[,] vibration = new float[4, 2];

		public static GamePadState GetState(PlayerIndex playerIndex)
		{
			return new GamePadState();
		}

		public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
		{
			vibration[(int)playerIndex, 0] = leftMotor;
			vibration[(int)playerIndex, 1] = rightMotor;
		}

		/// <summary>The last requested strength of the left (heavy) and right (light) motors.</summary>
		public static (float left, float right) GetVibration(PlayerIndex playerIndex)
		{
			return (vibration[(int)playerIndex, 0], vibration[(int)playerIndex, 1]);
		}
	}
}
